using System;
using System.Collections.Generic;

/// <summary>
/// What a card table's notification carries: userId is the player acting (ready, turn, play, pass, báo...),
/// time the seconds left in a turn, cards the cards played (or the player's own hand on START_MATCH and
/// GET_ROOM_INFO), remainCardCount what the player still holds, point a Phom hand's points at the end,
/// results each player's end of a match; in Lieng bet is the player's stake in the betting round and pot
/// what the pot holds.
/// </summary>
[Serializable]
public class TurnData
{
    public int userId;
    public int loserId;
    public int winnerId;
    public int time;
    public int remainCardCount;
    public int bet;
    public int pot;
    public int point;
    public List<CardData> cards;
    public List<ResultData> results;
}
