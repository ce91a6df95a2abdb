/*
 * Serializable history row: player, time, code, and long bet, win, gold and total values.
 */
using System;

[Serializable]
public class SlotHistory
{
    public int id;
    public string displayName;
    public string time;
    public int code;
    public long bet;
    public long win;
    public long gold;
    public long total;
}
