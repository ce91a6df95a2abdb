using System;

[Serializable]
public class RootUserInfo
{
    public UserData user;
    public string mobile;
    public string passport;
    public bool isFriend;
}
