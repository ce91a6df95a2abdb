/*
 * Client events are routed to handlers while the object is subscribed; some go straight to static
 * XocdiaUIController methods. Room info and non-WAIT, non-END state changes both reach ShowBowl to
 * set the bowl's look, and END runs the timed result sequence. Bet, clear and chip events redraw
 * the board's totals and copy the local player's gold and koin into Global._G.user. The delayed
 * result calls are tagged with this object, so RemoveListener also cancels them.
 */
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine.SceneManagement;

/// <summary>
/// The Xoc Dia and Bau Cua tables' manager: hands the room's answers and pushes on to XocdiaUIController.
/// </summary>
public class CASINO_GameManager : GameManager
{
    public override void AddListener()
    {
        TemplateWarpClient._wc.OnGetRoomInfo += _wc_OnGetRoomInfo;
        TemplateWarpClient._wc.OnRoomStateChanged += _wc_OnRoomStateChanged;
        TemplateWarpClient._wc.OnSetBet += _wc_OnSetBet;
        TemplateWarpClient._wc.OnClearBet += _wc_OnClearBet;
        // The players list and chat go directly to static UI methods, so the same delegates must
        // be removed in RemoveListener.
        TemplateWarpClient._wc.OnGetPlayers += XocdiaUIController.SetPlayersInRoom;
        TemplateWarpClient._wc.OnChipChanged += _wc_OnChipChanged;
        TemplateWarpClient._wc.OnChat += XocdiaUIController.SetChat;
        TemplateWarpClient._wc.OnLeaveRoom += _wc_OnLeaveRoom;
    }

    public override void RemoveListener()
    {
        TemplateWarpClient._wc.OnGetRoomInfo -= _wc_OnGetRoomInfo;
        TemplateWarpClient._wc.OnRoomStateChanged -= _wc_OnRoomStateChanged;
        TemplateWarpClient._wc.OnSetBet -= _wc_OnSetBet;
        TemplateWarpClient._wc.OnClearBet -= _wc_OnClearBet;
        TemplateWarpClient._wc.OnGetPlayers -= XocdiaUIController.SetPlayersInRoom;
        TemplateWarpClient._wc.OnChipChanged -= _wc_OnChipChanged;
        TemplateWarpClient._wc.OnChat -= XocdiaUIController.SetChat;
        TemplateWarpClient._wc.OnLeaveRoom -= _wc_OnLeaveRoom;
        // Kills the delayed calls that ShowResult tagged with SetId(this), so they do not fire
        // after the table is left.
        DOTween.Kill(this);
    }

    /// <summary>
    /// RemoveListener may run twice (once from OnGotoScene, then here); removing a handler that is
    /// no longer attached to a C# event does nothing.
    /// </summary>
    void OnDestroy()
    {
        RemoveListener();
    }

    /// <summary>
    /// Unsubscribes first so no event reaches the UI while it is being torn down, then lets the UI
    /// clean up before the new scene loads.
    /// </summary>
    public override void OnGotoScene(string sceneName)
    {
        RemoveListener();
        XocdiaUIController.Instance.OnLeaveScene();
        SceneManager.LoadScene(sceneName);
    }

    /// <summary>
    /// Returns null when the local user is not in the list.
    /// </summary>
    static UserData Me(List<UserData> users)
    {
        return users.FirstOrDefault(u => u.id == Global._G.user.id);
    }

    static void SetBalance(UserData user)
    {
        Global._G.user.gold = user.gold;
        Global._G.user.koin = user.koin;
    }

    /// <summary>
    /// A failed answer leaves the table as it was. On success the room data, history, users and
    /// door totals are set before the bowl is drawn.
    /// </summary>
    void _wc_OnGetRoomInfo(int requestType, int resultCode, byte[] payLoad)
    {
        if (resultCode != (int)ResultCode.SUCCESS)
        {
            return;
        }
        Room room = ZenMessagePack.DeserializeObject<Room>(payLoad);
        XocdiaUIController.SetRoomData(room.room);
        XocdiaUIController.SetHistory(room.room.history);
        XocdiaUIController.SetUsers(room.users);
        XocdiaUIController.Instance.UpdateRoomBet(room.room.slots, Me(room.users));
        ShowBowl(room.room);
    }

    /// <summary>
    /// WAIT only hides the cancel-bet button and shows a toast, and END plays the result. Any other
    /// state replaces the room data and redraws the bowl.
    /// </summary>
    void _wc_OnRoomStateChanged(byte[] payloads, int payloadType)
    {
        RoomInfo info = ZenMessagePack.DeserializeObject<RoomInfo>(payloads);
        if (info.state == (int)CASINOGameState.WAIT)
        {
            // The bets stay on the board, so it is not rebuilt from the room data.
            XocdiaUIController.Instance.huycuocBtn.SetActive(false);
            UIHelper.Toast("Nhà cái kết thúc nhận cược");
        }
        else if (info.state == (int)CASINOGameState.END)
        {
            ShowResult(info.vi);
        }
        else
        {
            XocdiaUIController.SetRoomData(info);
            ShowBowl(info);
        }
    }

    /// <summary>
    /// DEAL closes the bowl and starts the shake; any state numbered at or above END shows the
    /// result's faces open. Other states leave the bowl as it is.
    /// </summary>
    void ShowBowl(RoomInfo info)
    {
        if (info.state == (int)CASINOGameState.DEAL)
        {
            XocdiaUIController.Close();
            XocdiaUIController.StartShake();
        }
        else if (info.state >= (int)CASINOGameState.END)
        {
            XocdiaUIController.SetVis(info.vi.faces);
            XocdiaUIController.Open();
        }
    }

    /// <summary>
    /// The bowl opens and the winning doors light; a moment later the losing doors' chips go to the host,
    /// then the winning doors' chips to their owners.
    /// </summary>
    void ShowResult(CasinoVi vi)
    {
        // The pots are copied to an array once, so both delayed calls light and pay the same
        // doors.
        int[] pots = vi.pots.ToArray();
        XocdiaUIController.SetVis(vi.faces);
        XocdiaUIController.Open();
        XocdiaUIController.SetResult(pots);
        XocdiaUIController.AddHistory(vi);
        // Losing chips move to the host at 1.5 s and winnings move to players at 3 s, both counted
        // from when the result arrives.
        DOVirtual.DelayedCall(1.5f, () => XocdiaUIController.Instance.TakeChipToHost(pots)).SetId(this);
        DOVirtual.DelayedCall(3f, () => XocdiaUIController.Instance.TakeChipToUser(pots)).SetId(this);
    }

    void _wc_OnSetBet(CasinoTurnData turn)
    {
        bool isOwner = turn.userId == Global._G.user.id;
        XocdiaUIController ui = XocdiaUIController.Instance;
        // The bet is turned into chips using the chip type of Global._G.currentRoom. Only the
        // local player's chips use the selected coin; others pass -1.
        ui.AddChipsFromUser(turn.pot, Ultility.ConvertBet2Chip(turn.bet, Global._G.currentRoom.room.chipType), isOwner ? ui.coinSelected : -1);
        ui.UpdateRoomBet(turn.slots, isOwner ? turn.user : null);
        if (isOwner)
        {
            SetBalance(turn.user);
        }
    }

    /// <summary>
    /// Only the local player's own clear wipes their chips and updates the balance; anyone's clear
    /// updates the door totals.
    /// </summary>
    void _wc_OnClearBet(CasinoTurnData turn)
    {
        bool isOwner = turn.userId == Global._G.user.id;
        if (isOwner)
        {
            XocdiaUIController.Instance.ClearBet();
            SetBalance(turn.user);
        }
        XocdiaUIController.Instance.UpdateRoomBet(turn.slots, isOwner ? turn.user : null);
    }

    /// <summary>
    /// Every user's seat is refreshed, but the global balance changes only when the local player is
    /// in the list.
    /// </summary>
    void _wc_OnChipChanged(List<UserData> users)
    {
        XocdiaUIController.SetUsers(users);
        if (Me(users) != null)
        {
            SetBalance(Me(users));
        }
    }

    /// <summary>
    /// Only the local player's own successful leave changes the scene; other players leaving are
    /// ignored here.
    /// </summary>
    void _wc_OnLeaveRoom(int userId, int resultCode)
    {
        if (userId == Global._G.user.id && resultCode == (int)ResultCode.SUCCESS)
        {
            OnGotoScene("list_game");
        }
    }
}
