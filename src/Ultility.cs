/*
 * Formats coin amounts with dots between thousands and splits a bet into chip indexes, taking the
 * largest chip value first.
 */
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine.UI;

public static class Ultility
{
    public static int[] listMoney = new int[] { 5000, 20000, 100000, 500000 };

    private static readonly NumberFormatInfo dotGroups = new NumberFormatInfo
    {
        NumberGroupSeparator = ".",
        NumberDecimalSeparator = ","
    };

    public static string CoinToString(this int coin)
    {
        // Only positive amounts get a plus; zero shows "0" and negatives keep the format's minus,
        // so 1500 gives "+1.500".
        return (coin > 0 ? "+" : string.Empty) + FormatNumber(coin);
    }

    public static string CoinToStringNoMark(long coin)
    {
        // The value goes through decimal so that long.MinValue can be negated without overflowing.
        decimal value = coin;
        return (value < 0 ? -value : value).ToString("#,0", dotGroups);
    }

    public static string FormatNumber(long number)
    {
        return number.ToString("#,0", dotGroups);
    }

    /// <summary>
    /// For example, bet 125000 with chipType 0 gives [2, 1, 0]; any remainder below the smallest
    /// chip is dropped.
    /// </summary>
    public static List<int> ConvertBet2Chip(int bet, int chipType)
    {
        List<int> chips = new List<int>();
        if (bet <= 0)
            return chips;
        int scale = chipType == 1 ? 10 : 1;
        for (int i = listMoney.Length - 1; i >= 0; i--)
        {
            int value = listMoney[i] / scale;
            if (value <= 0)
                continue;
            int count = bet / value;
            for (int n = 0; n < count; n++)
            {
                chips.Add(i);
            }
            bet -= count * value;
        }
        return chips;
    }

    public static IEnumerator GetFBProfilePicture(string facebookId, Image target)
    {
        yield return null;
    }
}
