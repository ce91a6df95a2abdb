/*
 * Serializable wrapper around a list of RoomSlot entries named rooms.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class RootRoomSlot
{
    public List<RoomSlot> rooms;
}
