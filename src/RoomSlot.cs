/*
 * Serializable room entry with an id, a bet and a long funds amount.
 */
using System;

[Serializable]
public class RoomSlot
{
    public int id;
    public int bet;
    public long funds;
}
