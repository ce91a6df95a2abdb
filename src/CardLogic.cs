using System.Linq;

/// <summary>
/// Phom suite checks on CardData: card is the rank, face the suit.
/// </summary>
public static class CardLogic
{
    public static bool IsTuQuy(CardData[] cards)
    {
        if (cards == null || cards.Length != 4 || cards.Any(c => c == null))
            return false;
        int rank = cards[0].card;
        return cards.All(c => c.card == rank);
    }

    public static bool IsThungPhaSanh(CardData[] cards)
    {
        if (cards == null || cards.Length < 3 || cards.Any(c => c == null))
            return false;
        int suit = cards[0].face;
        if (cards.Any(c => c.face != suit))
            return false;
        int[] ranks = cards.Select(c => c.card).OrderBy(r => r).ToArray();
        for (int i = 1; i < ranks.Length; i++)
        {
            if (ranks[i] != ranks[i - 1] + 1)
                return false;
        }
        return true;
    }
}
