using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Phom's table: a turn starts by drawing (bốc) or taking the previous discard (ăn) when the server sets
/// the key turn, then the player lays down phỏm (hạ), attaches cards to phỏm on the table (gửi) and
/// discards one card. Discards lie in a row by each seat and the phỏm laid down beside it, kept in
/// suitesOnGame under their first card. A player who goes out announces Ù; at the end each shows points.
/// </summary>
public class PHOM_GameManager : CardGameManager
{
    public Dictionary<string, List<CardData>> suitesOnGame = new Dictionary<string, List<CardData>>();

    bool mustDraw;

    public override void AddListener()
    {
        base.AddListener();
        TemplateWarpClient._wc.OnUserGetCard += _wc_OnUserGetCard;
        TemplateWarpClient._wc.OnUserTakeCard += _wc_OnUserTakeCard;
        TemplateWarpClient._wc.OnAttachCardToSuite += _wc_OnAttachCardToSuite;
        TemplateWarpClient._wc.OnPHOMUserSubmitSuite += _wc_OnPHOMUserSubmitSuite;
        TemplateWarpClient._wc.OnCardsChanged += _wc_OnCardsChanged;
        TemplateWarpClient._wc.OnSetSubmitSuite += _wc_OnSetSubmitSuite;
        TemplateWarpClient._wc.OnSetKeyTurn += _wc_OnSetKeyTurn;
        TemplateWarpClient._wc.OnCancelKeyTurn += _wc_OnCancelKeyTurn;
        TemplateWarpClient._wc.OnUK += _wc_OnUK;
        TemplateWarpClient._wc.OnShowHand += _wc_OnShowHand;
    }

    public override void RemoveListener()
    {
        base.RemoveListener();
        TemplateWarpClient._wc.OnUserGetCard -= _wc_OnUserGetCard;
        TemplateWarpClient._wc.OnUserTakeCard -= _wc_OnUserTakeCard;
        TemplateWarpClient._wc.OnAttachCardToSuite -= _wc_OnAttachCardToSuite;
        TemplateWarpClient._wc.OnPHOMUserSubmitSuite -= _wc_OnPHOMUserSubmitSuite;
        TemplateWarpClient._wc.OnCardsChanged -= _wc_OnCardsChanged;
        TemplateWarpClient._wc.OnSetSubmitSuite -= _wc_OnSetSubmitSuite;
        TemplateWarpClient._wc.OnSetKeyTurn -= _wc_OnSetKeyTurn;
        TemplateWarpClient._wc.OnCancelKeyTurn -= _wc_OnCancelKeyTurn;
        TemplateWarpClient._wc.OnUK -= _wc_OnUK;
        TemplateWarpClient._wc.OnShowHand -= _wc_OnShowHand;
    }

    /// <summary>
    /// Marks the phỏm in the hand (CardData.suite 1, 2, ... for each, 0 for the other cards), those of a
    /// rank first (mode 0) or those in sequence first (mode 1), and lines the hand up phỏm first.
    /// </summary>
    public List<CardData> SortCard(int mode)
    {
        List<CardData> hand = cardsOnHand.Values.Select(c => c.cardData).ToList();
        List<List<CardData>> phoms = CardLogic.Phoms(hand, mode == 0);
        foreach (CardData card in hand)
        {
            card.suite = phoms.FindIndex(p => p.Contains(card)) + 1;
        }
        List<CardData> order = phoms.SelectMany(p => p).Concat(Sorted(hand.Where(c => c.suite == 0f).ToList())).ToList();
        Lay(order);
        return order;
    }

    public override void ReorderCardOnHand()
    {
        SortCard(0);
    }

    protected override int Rank(CardData card)
    {
        return card.card;
    }

    protected override bool FreshRound(int userId)
    {
        return false;
    }

    protected override List<string> PlayButtons()
    {
        List<string> shown = new List<string>();
        if (isMyTurn)
            shown.AddRange(mustDraw ? new[] { "boc_btn", "an_btn" } : new[] { "submit_btn", "ha_btn", "gui_btn" });
        shown.Add("xep_btn");
        return shown;
    }

    protected override void _wc_OnStartMatch(byte[] payLoad)
    {
        suitesOnGame.Clear();
        mustDraw = false;
        foreach (Gamer_Script seat in GameUIController.GetPlayersOnBoard().Values)
        {
            seat.suiteCount = 0;
        }
        base._wc_OnStartMatch(payLoad);
    }

    protected override void _wc_OnSetTurn(TurnData data)
    {
        mustDraw = false;
        base._wc_OnSetTurn(data);
    }

    /// <summary>
    /// The discard joins the row by the player's seat.
    /// </summary>
    protected override void _wc_OnSubmitTurn(TurnData data)
    {
        Transform row = Seat(data.userId).PHOM_submitCardsTransform;
        foreach (CardData cardData in data.cards)
        {
            ToBoard(cardData, row, data.userId).transform.localPosition = new Vector3((row.Cast<Transform>().Count() - 1) * cardSpace / 2, 0f, 0f);
        }
        if (data.userId == Global._G.user.id)
            ReorderCardOnHand();
        else
            Seat(data.userId).SetRemainCard(data.remainCardCount);
    }

    /// <summary>
    /// A card drawn or taken goes to the right end of the hand, until Xếp sorts it in.
    /// </summary>
    void ToHand(CardData cardData)
    {
        List<CardData> order = GameUIController.Instance.cardOnHandTransform.Cast<Transform>().Select(t => t.GetComponent<Card>())
            .Where(c => c != null && cardsOnHand.ContainsValue(c)).Select(c => c.cardData).ToList();
        Card card;
        if (cardsOnBoard.TryGetValue(cardData.ToString(), out card))
        {
            cardsOnBoard.Remove(cardData.ToString());
            card.transform.SetParent(GameUIController.Instance.cardOnHandTransform, false);
            card.userId = Global._G.user.id;
        }
        else
            card = CreateCard(cardData, GameUIController.Instance.cardOnHandTransform, Global._G.user.id);
        cardsOnHand[cardData.ToString()] = card;
        order.Add(card.cardData);
        Lay(order);
    }

    void _wc_OnUserGetCard(PHOM_TurnData turn)
    {
        if (turn.userId == Global._G.user.id)
            ToHand(turn.cards[0]);
    }

    void _wc_OnUserTakeCard(PHOM_TurnData turn)
    {
        Card card;
        if (turn.userId == Global._G.user.id)
            ToHand(turn.cards[0]);
        else if (cardsOnBoard.TryGetValue(turn.cards[0].ToString(), out card))
        {
            cardsOnBoard.Remove(turn.cards[0].ToString());
            Destroy(card.gameObject);
        }
        if (Seat(turn.userId) != null)
            Seat(turn.userId).SetStatus("Ăn");
    }

    /// <summary>
    /// Each phỏm laid down takes the seat's next place.
    /// </summary>
    void _wc_OnPHOMUserSubmitSuite(PHOM_TurnData turn)
    {
        Gamer_Script seat = Seat(turn.userId);
        foreach (List<CardData> suite in turn.suites)
        {
            Transform place = seat.PHOM_suitesTransform[seat.suiteCount++ % seat.PHOM_suitesTransform.Length];
            suitesOnGame[suite[0].ToString()] = suite;
            for (int i = 0; i < suite.Count; i++)
            {
                ToBoard(suite[i], place, turn.userId).transform.localPosition = new Vector3(i * cardSpace / 2, 0f, 0f);
            }
        }
        if (turn.userId == Global._G.user.id)
            ReorderCardOnHand();
    }

    /// <summary>
    /// The cards join the phỏm (known by its first card) where it lies, under its owner.
    /// </summary>
    void _wc_OnAttachCardToSuite(PHOM_TurnData turn)
    {
        List<CardData> suite = suitesOnGame[turn.suite.cards[0].ToString()];
        Card first = cardsOnBoard[suite[0].ToString()];
        foreach (CardData cardData in turn.cards)
        {
            suite.Add(cardData);
            ToBoard(cardData, first.transform.parent, first.userId).transform.localPosition = new Vector3((suite.Count - 1) * cardSpace / 2, 0f, 0f);
        }
        if (turn.userId == Global._G.user.id)
            ReorderCardOnHand();
    }

    void _wc_OnCardsChanged(TurnData turn)
    {
        if (turn.userId != Global._G.user.id && Seat(turn.userId) != null)
            Seat(turn.userId).SetRemainCard(turn.remainCardCount);
    }

    void _wc_OnSetSubmitSuite(TurnData turn)
    {
        if (Seat(turn.userId) != null)
            Seat(turn.userId).SetStatus("Hạ phỏm");
    }

    void _wc_OnSetKeyTurn(TurnData turn)
    {
        mustDraw = turn.userId == Global._G.user.id;
        SetButtons();
    }

    void _wc_OnCancelKeyTurn(TurnData turn)
    {
        mustDraw = false;
        SetButtons();
    }

    void _wc_OnUK(TurnData turn)
    {
        if (Seat(turn.userId) != null)
            Seat(turn.userId).SetStatus("Ù");
    }

    void _wc_OnShowHand(TurnData turn)
    {
        if (Seat(turn.userId) != null)
            Seat(turn.userId).SetStatus(turn.point + " điểm");
    }
}
