/*
 * Adds Lieng betting on top of the Ba Cay table manager. Raise and call events set the seat's
 * shown stake and status, and fold events show an effect. Ante and pot-gathering events refresh
 * the pot label. Pot gathering and match end both reset every shown stake to zero. Each handler
 * added in AddListener is removed again in RemoveListener.
 */
using System.Collections.Generic;
using UnityEngine.UI;

/// <summary>
/// Lieng's table: after the deal each player antes the room bet into the pot (NOTIFY_ON_CHICKEN_BET); in
/// turn players raise (tố, by BacayUIController's slider), call (theo) or fold (úp bỏ); each one's stake in
/// the betting round shows on their seat until the pot is gathered (CALCULATE_POT).
/// </summary>
public class LIENG_GameManager : BACAY_GameManager
{
    public override void AddListener()
    {
        base.AddListener();
        TemplateWarpClient._wc.OnUserRaise += _wc_OnUserRaise;
        TemplateWarpClient._wc.OnUserCall += _wc_OnUserCall;
        TemplateWarpClient._wc.OnUserFold += _wc_OnUserFold;
        TemplateWarpClient._wc.OnCalculatePot += _wc_OnCalculatePot;
    }

    public override void RemoveListener()
    {
        base.RemoveListener();
        TemplateWarpClient._wc.OnUserRaise -= _wc_OnUserRaise;
        TemplateWarpClient._wc.OnUserCall -= _wc_OnUserCall;
        TemplateWarpClient._wc.OnUserFold -= _wc_OnUserFold;
        TemplateWarpClient._wc.OnCalculatePot -= _wc_OnCalculatePot;
    }

    protected override List<string> PlayButtons()
    {
        // Only the player whose turn it is gets the three action buttons; every other player gets
        // an empty list.
        return isMyTurn ? new List<string> { "LIENG_raise_btn", "LIENG_call_btn", "LIENG_fold_btn" } : new List<string>();
    }

    protected override void _wc_OnSetTurn(TurnData data)
    {
        base._wc_OnSetTurn(data);
        // The raise slider is shown only on the player's own turn and hidden otherwise.
        BacayUIController.Instance.sliderBet.gameObject.SetActive(isMyTurn);
    }

    protected override void _wc_OnEndMatch(byte[] payLoad)
    {
        ClearBets();
        base._wc_OnEndMatch(payLoad);
    }

    protected override void _wc_OnNotifyChickenBet(CasinoTurnData turn)
    {
        // Only the pot label is refreshed here; the base ante handling is not called.
        ShowPot(turn.pot);
    }

    void ShowPot(int pot)
    {
        Text potTxt = BacayUIController.Instance.gaMoneyTxt;
        potTxt.text = Ultility.CoinToStringNoMark(pot);
        potTxt.transform.parent.gameObject.SetActive(true);
    }

    void ClearBets()
    {
        // Gives every seated player, keyed by user id, a zero stake.
        foreach (int userId in GameUIController.GetPlayersOnBoard().Keys)
            SetBet(userId, 0);
    }

    void Act(TurnData turn, string status)
    {
        // SetBet runs before the seat lookup, so it is called even when no seat is found; only the
        // status change needs the seat.
        SetBet(turn.userId, turn.bet);
        if (Seat(turn.userId) != null)
            Seat(turn.userId).SetStatus(status);
    }

    void _wc_OnUserRaise(TurnData turn)
    {
        Act(turn, "Tố");
    }

    void _wc_OnUserCall(TurnData turn)
    {
        Act(turn, "Theo");
    }

    void _wc_OnUserFold(TurnData turn)
    {
        // A fold shows an effect label rather than a status, and the stake already shown is left
        // in place.
        if (Seat(turn.userId) != null)
            Seat(turn.userId).SetEffect("Úp bỏ", false, false);
    }

    void _wc_OnCalculatePot(TurnData turn)
    {
        // Stakes go back to zero as the pot total takes them in.
        ClearBets();
        ShowPot(turn.pot);
    }
}
