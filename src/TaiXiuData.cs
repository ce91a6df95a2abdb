/*
 * Serializable tai xiu message: room settings, history, the current Vi, pot totals, chip change
 * and payback.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class TaiXiuData
{
    public int type;
    public int ResultCode;
    public TaiXiuRoom room;
    public List<Vi> history;
    public Vi vi;
    public int pot;
    public int total;
    public int totalPot;
    public int chipChange;
    public long chip;
    public int payback;
}
