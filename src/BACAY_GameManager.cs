using System.Collections.Generic;

/// <summary>
/// Ba Cay's table (BACAY, BACAY_GA): the owner deals; the others' bets (set with BacayUIController's
/// slider) show on their seats; "lật bài" shows a player's three cards on their seat; in Ba Cay Ga the
/// chicken pot (RoomInfo.koinGA) follows NOTIFY_ON_CHICKEN_BET. Each player wins or loses by their own
/// chip change against the dealer.
/// </summary>
public class BACAY_GameManager : CardGameManager
{
    protected bool isShown;

    public override void AddListener()
    {
        base.AddListener();
        TemplateWarpClient._wc.OnNotifySetBet += _wc_OnNotifySetBet;
        TemplateWarpClient._wc.OnNotifyChickenBet += _wc_OnNotifyChickenBet;
    }

    public override void RemoveListener()
    {
        base.RemoveListener();
        TemplateWarpClient._wc.OnNotifySetBet -= _wc_OnNotifySetBet;
        TemplateWarpClient._wc.OnNotifyChickenBet -= _wc_OnNotifyChickenBet;
    }

    protected override int Rank(CardData card)
    {
        return card.card;
    }

    protected override List<string> PlayButtons()
    {
        List<string> shown = new List<string>();
        if (!isShown && cardsOnHand.Count > 0)
            shown.Add("BACAY_submit_btn");
        return shown;
    }

    protected override bool Won(TurnData data, ResultData result)
    {
        return result.chipChange > 0;
    }

    protected void SetBet(int userId, int bet)
    {
        if (Seat(userId) != null)
            Seat(userId).SetBACAYBet(bet, GameUIController.GetRoomData().chipType);
    }

    /// <summary>
    /// Redraws the room (the slider shows only before a match, to the others than the owner), keeping the
    /// slider's bet on its text.
    /// </summary>
    protected void RefreshRoom()
    {
        BacayUIController ui = BacayUIController.Instance;
        GameUIController.SetRoomData(GameUIController.GetRoomData());
        ui.betValueTxt.text = Ultility.CoinToStringNoMark((int)ui.sliderBet.value * GameUIController.GetRoomData().bet);
    }

    protected override void _wc_OnStartMatch(byte[] payLoad)
    {
        isShown = false;
        base._wc_OnStartMatch(payLoad);
        RefreshRoom();
    }

    protected override void _wc_OnSubmitTurn(TurnData data)
    {
        if (data.userId == Global._G.user.id)
        {
            isShown = true;
            SetButtons();
        }
        else if (Seat(data.userId) != null)
            ShowOnSeat(data.userId, data.cards);
    }

    protected override void _wc_OnEndMatch(byte[] payLoad)
    {
        base._wc_OnEndMatch(payLoad);
        GameUIController.GetRoomData().koinGA = 0;
        RefreshRoom();
    }

    void _wc_OnNotifySetBet(CasinoTurnData turn)
    {
        if (turn.userId == Global._G.user.id)
            BacayUIController.Instance.currentBet = turn.bet;
        else
            SetBet(turn.userId, turn.bet);
    }

    protected virtual void _wc_OnNotifyChickenBet(CasinoTurnData turn)
    {
        GameUIController.GetRoomData().koinGA = turn.pot;
        GameUIController.SetRoomData(GameUIController.GetRoomData());
    }
}
