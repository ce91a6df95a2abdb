/*
 * Serializable minigame round payload holding balances, jackpot, winnings, history, and for mini
 * poker the dealt card indexes and the hand index.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class Mini_RootData
{
    public MINIGAME_ID id;
    public int type;
    public int jackpot;
    public int gold;
    public int koin;
    public int winChips;
    public int winGolds;
    public bool isWinJackpot;
    public Vi vi;
    public List<SlotHistory> history;
    public List<int> cards;
    public int hand;
}
