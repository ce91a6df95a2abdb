/*
 * Serializable spin or history result; the slot manager reads its winnings, free spins, gold,
 * jackpot flag and pay lines.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class SLOT_ResultData
{
    public int type;
    public List<SlotHistory> history;
    public List<PayLine> payLines;
    public int winGolds;
    public int freeSpin;
    public int gold;
    public bool isWinJackpot;
}
