/*
 * Subscribes to the slot room's server events and passes each one to SlotUIController's static
 * methods. Room info sets the room data and the jackpot. A spin result starts the reels at once,
 * and applies gold, winnings, jackpot effects and pay lines after spinTime. A failed spin resets
 * the reels, and history results fill one of two lists. When the local user leaves the room, the
 * manager unhooks its events and loads list_game.
 */
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The slot screen's manager: hands the server's answers in the room on to SlotUIController.
/// </summary>
public class SLOT_GameManager : GameManager
{
    public override void AddListener()
    {
        TemplateWarpClient._wc.OnGetRoomInfo += _wc_OnGetRoomInfo;
        TemplateWarpClient._wc.OnSlotStart += _wc_OnSlotStart;
        TemplateWarpClient._wc.OnSlotStartFailed += _wc_OnSlotStartFailed;
        TemplateWarpClient._wc.OnSlotHuHistory += _wc_OnSlotHuHistory;
        TemplateWarpClient._wc.OnSlotUserHistory += _wc_OnSlotUserHistory;
        TemplateWarpClient._wc.OnLeaveRoom += _wc_OnLeaveRoom;
        // This is a plain assignment, not +=, so it replaces any handler set before;
        // RemoveListener sets it back to null.
        TemplateWarpClient._wc.onActionsInLobbyDone = (data) => SlotUIController.SetJackPot(data.roomId, data.jackpot);
    }

    public override void RemoveListener()
    {
        TemplateWarpClient._wc.OnGetRoomInfo -= _wc_OnGetRoomInfo;
        TemplateWarpClient._wc.OnSlotStart -= _wc_OnSlotStart;
        TemplateWarpClient._wc.OnSlotStartFailed -= _wc_OnSlotStartFailed;
        TemplateWarpClient._wc.OnSlotHuHistory -= _wc_OnSlotHuHistory;
        TemplateWarpClient._wc.OnSlotUserHistory -= _wc_OnSlotUserHistory;
        TemplateWarpClient._wc.OnLeaveRoom -= _wc_OnLeaveRoom;
        TemplateWarpClient._wc.onActionsInLobbyDone = null;
    }

    public override void OnGotoScene(string sceneName)
    {
        // Unhooking first means this manager gets no further server events once the scene changes.
        RemoveListener();
        SceneManager.LoadScene(sceneName);
    }

    private void _wc_OnGetRoomInfo(int requestType, int resultCode, byte[] payLoad)
    {
        // Results that are not SUCCESS are ignored, and nothing on screen changes.
        if (resultCode == (int)ResultCode.SUCCESS)
        {
            Room room = ZenMessagePack.DeserializeObject<Room>(payLoad);
            SlotUIController.SetRoomData(room.room);
            // The room's funds value is what the jackpot display shows for this room id.
            SlotUIController.SetJackPot(room.room.id, room.room.funds);
        }
    }

    /// <summary>
    /// The payload holds the faces of each reel ("faces", an array of rows per reel, read by hand as
    /// JsonUtility reads no nested arrays) and the rest of SLOT_ResultData; the result is shown once the
    /// reels have stopped.
    /// </summary>
    private void _wc_OnSlotStart(JSONObject data)
    {
        // This reads only the flat fields; the faces array is taken from the JSONObject on the
        // next line.
        SLOT_ResultData result = JsonUtility.FromJson<SLOT_ResultData>(data.ToString());
        // Each reel's list becomes an int array; for example, faces [[1,2,3],[4,5,6]] gives two
        // arrays of three values.
        List<int[]> faces = data["faces"].list.Select(reel => reel.list.Select(face => (int)face.n).ToArray()).ToList();
        SlotUIController.DoSpin(faces);
        // spinTime is when SlotMachine.Spin stops its last reel, so the new balance stays hidden
        // until the reels settle. The shared tween id groups this call with the line tweens.
        DOVirtual.DelayedCall(SlotUIController.Instance.slotMachine.spinTime, () =>
        {
            // Local gold changes only after the delay, together with the displayed coin count.
            Global._G.user.gold = result.gold;
            SlotUIController.SetWinCoinAndSpinAndUserCoin(result.winGolds, result.freeSpin, result.gold);
            SlotUIController.Instance.slotBehavior.LastWinInButton.text = Ultility.FormatNumber(result.winGolds);
            SlotUIController.Instance.slotBehavior.UpdateUI();
            if (result.isWinJackpot)
            {
                Sprite sprite;
                // If the key is missing, sprite stays null and is passed on as null.
                ImageSheet.instance.slotDics.TryGetValue("slot_win_1", out sprite);
                SlotUIController.CreateSpecialEfx(sprite, "NỔ HŨ");
                SlotUIController.CreateCoinRainEfx();
            }
            SlotUIController.ShowLine(result.payLines);
        }).SetId(SlotUIController.slotMachineDoTweenId);
    }

    private void _wc_OnSlotStartFailed()
    {
        SlotUIController.ResetSpin();
    }

    private void _wc_OnSlotHuHistory(SLOT_ResultData data)
    {
        SlotUIController.SetHistory(data.history, true);
    }

    private void _wc_OnSlotUserHistory(SLOT_ResultData data)
    {
        SlotUIController.SetHistory(data.history, false);
    }

    private void _wc_OnLeaveRoom(int userId, int resultCode)
    {
        // Other players leaving are ignored; only the local user's departure changes the scene.
        if (userId == Global._G.user.id)
        {
            OnGotoScene("list_game");
        }
    }
}
