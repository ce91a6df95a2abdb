using System.Collections.Generic;
using System.Linq;

/// <summary>
/// The card games' manager: the cards in the local hand and on the board, keyed by CardData.ToString().
/// </summary>
public abstract class CardGameManager : GameManager
{
    public Dictionary<string, Card> cardsOnHand = new Dictionary<string, Card>();
    public Dictionary<string, Card> cardsOnBoard = new Dictionary<string, Card>();

    public List<CardData> GetSubmitCards()
    {
        return cardsOnHand.Values.Where(c => c.isSelected).Select(c => c.cardData).ToList();
    }

    public void ClearCards()
    {
    }

    public void ReorderCardOnHand()
    {
    }

    public void _wc_OnSubmitFailed()
    {
    }
}
