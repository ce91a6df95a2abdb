/*
 * Serializable pair of a long sessionid and a UserData in desc.
 */
using System;

[Serializable]
public class RootUserData
{
    public long sessionid;
    public UserData desc;
}
