/*
 * Adds the báo sâm phase to the card table. Three fields record whether a card has been played
 * this match, whether the local player has cancelled, and who announced. The request and cancel
 * handlers update these fields and the seat labels, then call SetButtons. PlayButtons reads the
 * same fields to add the announce buttons.
 */
using System.Collections.Generic;

/// <summary>
/// Sam's table: before the first play a player may báo sâm (REQUEST_TURN; they then lead) or decline, or
/// take a báo back (hủy báo, CANCEL_TURN); a player down to one card is announced (RED_ALERT).
/// </summary>
public class SAM_GameManager : CardGameManager
{
    /// <summary>
    /// Set by the first submitted turn; from then on neither announce button is offered.
    /// </summary>
    bool isFirstPlayDone;
    bool hasDecided;
    /// <summary>
    /// User id of the player who announced, or 0 when nobody has.
    /// </summary>
    int baoUserId;

    public override void AddListener()
    {
        base.AddListener();
        TemplateWarpClient._wc.OnRequestTurn += _wc_OnRequestTurn;
        TemplateWarpClient._wc.OnCancelTurn += _wc_OnCancelTurn;
        TemplateWarpClient._wc.OnRedAlert += _wc_OnRedAlert;
    }

    public override void RemoveListener()
    {
        base.RemoveListener();
        TemplateWarpClient._wc.OnRequestTurn -= _wc_OnRequestTurn;
        TemplateWarpClient._wc.OnCancelTurn -= _wc_OnCancelTurn;
        TemplateWarpClient._wc.OnRedAlert -= _wc_OnRedAlert;
    }

    protected override List<string> PlayButtons()
    {
        List<string> shown = base.PlayButtons();
        // The announcer is offered only the cancel button. Otherwise both buttons appear only
        // while no card is played, nobody has announced and the local player has not cancelled.
        if (!isFirstPlayDone && baoUserId == Global._G.user.id)
            shown.Add("huybao_btn");
        else if (!isFirstPlayDone && !hasDecided && baoUserId == 0)
            shown.AddRange(new[] { "baosam_btn", "huybao_btn" });
        return shown;
    }

    protected override void _wc_OnStartMatch(byte[] payLoad)
    {
        // Cleared before the base handler runs, so nothing from the last match carries over.
        isFirstPlayDone = false;
        hasDecided = false;
        baoUserId = 0;
        base._wc_OnStartMatch(payLoad);
    }

    protected override void _wc_OnSubmitTurn(TurnData data)
    {
        isFirstPlayDone = true;
        base._wc_OnSubmitTurn(data);
    }

    void _wc_OnRequestTurn(TurnData data)
    {
        baoUserId = data.userId;
        if (Seat(data.userId) != null)
            Seat(data.userId).SetEffect("Báo sâm", true, true);
        SetButtons();
    }

    void _wc_OnCancelTurn(TurnData data)
    {
        // Only the current announcer's cancel clears baoUserId; a cancel from another player
        // leaves it as it is.
        if (baoUserId == data.userId)
            baoUserId = 0;
        // Once the local player cancels, the announce buttons stay hidden for the rest of the
        // match.
        if (data.userId == Global._G.user.id)
            hasDecided = true;
        if (Seat(data.userId) != null)
        {
            Seat(data.userId).SetEffect(string.Empty, false, false);
            Seat(data.userId).SetStatus("Hủy báo");
        }
        SetButtons();
    }

    void _wc_OnRedAlert(TurnData data)
    {
        if (Seat(data.userId) != null)
            Seat(data.userId).SetStatus("Báo 1");
    }
}
