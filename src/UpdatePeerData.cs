/*
 * Serializable data pairing an int type with a list of users.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class UpdatePeerData
{
    public int type;
    public List<UserData> users;
}
