/*
 * Serializable turn message: a user's cards, their card groups, and one group.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class PHOM_TurnData
{
    public int userId;
    public List<CardData> cards;
    public List<List<CardData>> suites;
    public PHOM_SuiteData suite;
}
