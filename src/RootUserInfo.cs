/*
 * Serializable profile bundle: a UserData, a mobile string, an integer passport and an isFriend
 * flag.
 */
using System;

[Serializable]
public class RootUserInfo
{
    public UserData user;
    public string mobile;
    public int passport;
    public bool isFriend;
}
