using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Mau Binh's table: the 13 cards dealt lie in three rows, chi 1 and chi 2 of five cards and chi 3 of
/// three; tapping two cards swaps them and Đổi chi swaps chi 1 and chi 2. Xếp xong submits the chi (the
/// state goes from SORTING to SORTED), Hủy xếp takes them back. When all have submitted, each chi is
/// compared (COMPARE_CHI): its kind shows on the seats and in the chi info, then the settlement.
/// </summary>
public class MAUBINH_GameManager : CardGameManager
{
    static readonly string[] kinds = { "", "Mậu thầu", "Đôi", "Thú", "Sám cô", "Sảnh", "Thùng", "Cù lũ", "Tứ quý", "Thùng phá sảnh" };

    public MAUBINH_State state = MAUBINH_State.COMPARE;

    List<CardData> order = new List<CardData>();

    public override void AddListener()
    {
        base.AddListener();
        TemplateWarpClient._wc.OnUserSubmitSuite += _wc_OnUserSubmitSuite;
        TemplateWarpClient._wc.OnUserCancelSubmitSuite += _wc_OnUserCancelSubmitSuite;
        TemplateWarpClient._wc.OnCompareChi += _wc_OnCompareChi;
    }

    public override void RemoveListener()
    {
        base.RemoveListener();
        TemplateWarpClient._wc.OnUserSubmitSuite -= _wc_OnUserSubmitSuite;
        TemplateWarpClient._wc.OnUserCancelSubmitSuite -= _wc_OnUserCancelSubmitSuite;
        TemplateWarpClient._wc.OnCompareChi -= _wc_OnCompareChi;
    }

    public List<List<CardData>> GetSuites()
    {
        return new List<List<CardData>> { order.Take(5).ToList(), order.Skip(5).Take(5).ToList(), order.Skip(10).ToList() };
    }

    public void SwapChi()
    {
        if (state != MAUBINH_State.SORTING)
            return;
        order = order.Skip(5).Take(5).Concat(order.Take(5)).Concat(order.Skip(10)).ToList();
        ReorderCardOnHand();
    }

    /// <summary>
    /// Two cards picked while sorting change places.
    /// </summary>
    public override void Update()
    {
        List<Card> picked = cardsOnHand.Values.Where(c => c.isSelected).ToList();
        if (state != MAUBINH_State.SORTING || picked.Count < 2)
            return;
        int a = order.FindIndex(c => c.ToString() == picked[0].cardData.ToString());
        int b = order.FindIndex(c => c.ToString() == picked[1].cardData.ToString());
        CardData first = order[a];
        order[a] = order[b];
        order[b] = first;
        picked.ForEach(c => c.SetSelected(false));
        ReorderCardOnHand();
    }

    /// <summary>
    /// Lays the hand out in the chi rows; a fresh hand goes in from the lowest card to the highest.
    /// </summary>
    public override void ReorderCardOnHand()
    {
        if (order.Count != cardsOnHand.Count)
            order = Sorted(cardsOnHand.Values.Select(c => c.cardData).ToList());
        for (int i = 0; i < order.Count; i++)
        {
            int row = i < 5 ? 0 : i < 10 ? 1 : 2;
            Transform card = cardsOnHand[order[i].ToString()].transform;
            card.SetParent(GameUIController.Instance.MAUBINHCardsTransform[row], false);
            card.SetAsLastSibling();
            card.localPosition = new Vector3((i - row * 5) * cardSpace, 0f, 0f);
        }
    }

    protected override int Rank(CardData card)
    {
        return (card.card + 11) % 13;
    }

    protected override List<string> PlayButtons()
    {
        List<string> shown = new List<string>();
        if (state == MAUBINH_State.SORTING)
            shown.AddRange(new[] { "xepxong_btn", "doichi_btn" });
        else if (state == MAUBINH_State.SORTED)
            shown.Add("huyxep_btn");
        return shown;
    }

    protected override void _wc_OnStartMatch(byte[] payLoad)
    {
        order.Clear();
        state = MAUBINH_State.SORTING;
        base._wc_OnStartMatch(payLoad);
    }

    protected override void _wc_OnEndMatch(byte[] payLoad)
    {
        state = MAUBINH_State.COMPARE;
        GameUIController.SetChiInfo(string.Empty);
        base._wc_OnEndMatch(payLoad);
    }

    void _wc_OnUserSubmitSuite(TurnData data)
    {
        if (data.userId == Global._G.user.id)
            state = MAUBINH_State.SORTED;
        else if (Seat(data.userId) != null)
            Seat(data.userId).SetStatus("Xếp xong");
        SetButtons();
    }

    void _wc_OnUserCancelSubmitSuite(TurnData data)
    {
        if (data.userId == Global._G.user.id)
            state = MAUBINH_State.SORTING;
        else if (Seat(data.userId) != null)
            Seat(data.userId).SetStatus("Hủy xếp");
        SetButtons();
    }

    /// <summary>
    /// The player's own chi shows in the chi info (the middle text in the win colour when they win it),
    /// the others' kinds on their seats, and what each wins or loses on it.
    /// </summary>
    void _wc_OnCompareChi(MAUBINH_Chi data)
    {
        state = MAUBINH_State.COMPARE;
        SetButtons();
        foreach (ResultData result in data.results)
        {
            string kind = kinds[(int)CardLogic.ChiKind(result.cards)];
            Gamer_Script seat = Seat(result.userId);
            if (result.userId == Global._G.user.id)
                GameUIController.SetChiInfo("Chi " + data.chi, kind, result.chipChange > 0 ? "Thắng" : string.Empty);
            else if (seat != null)
                seat.SetStatus(kind);
            if (seat != null)
                seat.SetChipChange(result.chipChange, null, GameUIController.GetRoomData().chipType);
        }
    }
}
