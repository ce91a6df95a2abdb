/*
 * Serializable room snapshot: its RoomInfo and the users in it.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class Room
{
    public RoomInfo room;
    public List<UserData> users;
}
