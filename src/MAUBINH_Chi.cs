using System;
using System.Collections.Generic;

/// <summary>
/// One chi compared (chi 1 and 2 of five cards, chi 3 of three): each player's cards in it and the chips
/// they win or lose on it.
/// </summary>
[Serializable]
public class MAUBINH_Chi
{
    public int chi;
    public List<ResultData> results;
}
