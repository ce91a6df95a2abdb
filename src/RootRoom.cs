/*
 * Serializable pair of ListBet values: listBet and listBetAvailable.
 */
using System;

[Serializable]
public class RootRoom
{
    public ListBet listBet;
    public ListBet listBetAvailable;
}
