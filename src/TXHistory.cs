/*
 * Serializable history row with a bet range, a result string and a win value.
 */
using System;

[Serializable]
public class TXHistory
{
    public int id;
    public int chipType;
    public string time;
    public long betMax;
    public long betMin;
    public string result;
    public int win;
}
