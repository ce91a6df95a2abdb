/*
 * Serializable pairing of a user id with a list of cards.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class PHOM_SuiteData
{
    public int userId;
    public List<CardData> cards;
}
