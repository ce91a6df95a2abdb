using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Phom suite checks and Mau Binh hand ranks on CardData: card is the rank, face the suit.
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

    /// <summary>
    /// The phỏm found in the cards, those of a rank first (setsFirst) or those in sequence first; the
    /// cards of one go to no other.
    /// </summary>
    public static List<List<CardData>> Phoms(List<CardData> cards, bool setsFirst)
    {
        List<CardData> left = cards.ToList();
        List<List<CardData>> found = new List<List<CardData>>();
        foreach (bool sets in new[] { setsFirst, !setsFirst })
        {
            List<List<CardData>> groups = sets
                ? left.GroupBy(c => c.card).Where(g => g.Count() >= 3).OrderBy(g => g.Key).Select(g => g.OrderBy(c => c.face).ToList()).ToList()
                : left.GroupBy(c => c.face).OrderBy(g => g.Key).SelectMany(Runs).ToList();
            found.AddRange(groups);
            left.RemoveAll(c => groups.Any(g => g.Contains(c)));
        }
        return found;
    }

    static IEnumerable<List<CardData>> Runs(IEnumerable<CardData> suit)
    {
        List<CardData> run = new List<CardData>();
        foreach (CardData c in suit.OrderBy(c => c.card))
        {
            if (run.Any() && c.card != run.Last().card + 1)
            {
                if (run.Count >= 3)
                    yield return run;
                run = new List<CardData>();
            }
            run.Add(c);
        }
        if (run.Count >= 3)
            yield return run;
    }

    /// <summary>
    /// A chi's poker rank: its kind, then its ranks (the ace highest, but lowest in A-2-3-4-5) by how many
    /// of each, then how high.
    /// </summary>
    public static int[] ChiValue(List<CardData> cards)
    {
        var groups = cards.GroupBy(c => c.card == 1 ? 14 : c.card).OrderByDescending(g => g.Count()).ThenByDescending(g => g.Key).ToList();
        int[] ranks = groups.Select(g => g.Key).ToArray();
        int[] counts = groups.Select(g => g.Count()).ToArray();
        bool flush = cards.Count == 5 && cards.All(c => c.face == cards[0].face);
        bool straight = cards.Count == 5 && ranks.Length == 5 && (ranks[0] - ranks[4] == 4 || ranks[0] == 14 && ranks[1] == 5);
        if (straight && ranks[0] == 14 && ranks[1] == 5)
            ranks = new[] { 5, 4, 3, 2, 1 };
        MAUBINH_TurnKind kind = straight && flush ? MAUBINH_TurnKind.TPS : counts[0] == 4 ? MAUBINH_TurnKind.TQ
            : counts[0] == 3 && counts.Length > 1 && counts[1] == 2 ? MAUBINH_TurnKind.CL : flush ? MAUBINH_TurnKind.T
            : straight ? MAUBINH_TurnKind.S : counts[0] == 3 ? MAUBINH_TurnKind.SC
            : counts[0] == 2 && counts.Length > 1 && counts[1] == 2 ? MAUBINH_TurnKind.HD : counts[0] == 2 ? MAUBINH_TurnKind.D : MAUBINH_TurnKind.MT;
        return new[] { (int)kind }.Concat(ranks).ToArray();
    }

    public static MAUBINH_TurnKind ChiKind(List<CardData> cards)
    {
        return (MAUBINH_TurnKind)ChiValue(cards)[0];
    }
}
