/*
 * Serializable bet options, kept as separate int lists for gold and for koin.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class ListBet
{
    public List<int> gold;
    public List<int> koin;
}
