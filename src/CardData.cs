using System;

/// <summary>
/// card is the rank and face the suit; ToString gives the key cards are stored under.
/// </summary>
[Serializable]
public class CardData
{
    public int card;
    public int face;
    public float suite;

    public CardData()
    {
    }

    public CardData(int card, int face)
    {
        this.card = card;
        this.face = face;
    }

    public override string ToString()
    {
        return card + "_" + face;
    }
}
