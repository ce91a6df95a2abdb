using System;
using System.Collections.Generic;

/// <summary>
/// One player's end of a card match: the cards they were left with and what they won (or lost, negative).
/// </summary>
[Serializable]
public class ResultData
{
    public int userId;
    public int chipChange;
    public List<CardData> cards;
}
