/*
 * Serializable room state; the slot screen reads id and funds, and shows funds as the jackpot.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class RoomInfo
{
    public int id;
    public int bet;
    public int chipType;
    public int funds;
    public bool started;
    public int state;
    public int timeCountDown;
    public long koinGA;
    public List<Slot> slots;
    public CasinoVi vi;
    public List<CasinoVi> history;
}
