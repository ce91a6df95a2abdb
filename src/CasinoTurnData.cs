/*
 * Serializable turn payload with a user's bet and the pot total, plus slots and user data; the
 * Lieng table reads the pot from it.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class CasinoTurnData
{
    public int userId;
    public int pot;
    public int bet;
    public List<Slot> slots;
    public UserData user;
}
