/*
 * Serializable wrapper around a list of UserData entries named friends.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class RootFriend
{
    public List<UserData> friends;
}
