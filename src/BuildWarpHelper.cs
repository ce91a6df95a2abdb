/*
 * Each public method fills a ZenDictionary with its fields and hands it to one of two paths.
 * In-room actions go through SendInRoom, which always sends UPDATE_PEERS. Minigame actions go
 * through SendMini, which sends under the game's id. Room info, leave and the two chats call
 * TemplateWarpClient._wc.Send directly with their own request codes. Card lists are turned into
 * JSONObject arrays by Cards and Suites before they are added.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// In-room and minigame requests. In-room actions go out as UPDATE_PEERS with the action's code in the
/// payload's "type"; the timeout of each is keyed by the code whose answer ends it.
/// </summary>
public static class BuildWarpHelper
{
    /// <summary>
    /// Only the two SendChat methods pass this value; every other send here uses a Send overload
    /// that takes no timeout length.
    /// </summary>
    private const float chatTimeOut = 2f;

    /// <summary>
    /// The caller's dictionary is changed in place by adding "type", so it should not already carry
    /// that key. The request code on the wire is always UPDATE_PEERS, and the game's own action
    /// code travels only inside the payload.
    /// </summary>
    private static void SendInRoom(int type, object answerCode, ZenDictionary data, Action onTimeOut)
    {
        data.Add("type", type);
        TemplateWarpClient._wc.Send(WarpRequestTypeCode.UPDATE_PEERS, answerCode, data.ToStream(), onTimeOut);
    }

    /// <summary>
    /// For actions with no fields: the payload sent holds nothing but "type".
    /// </summary>
    private static void SendInRoom(int type, object answerCode, Action onTimeOut)
    {
        SendInRoom(type, answerCode, new ZenDictionary(), onTimeOut);
    }

    /// <summary>
    /// Unlike SendInRoom, the request code is the minigame's id, and the MINIGAME action is both
    /// written into "type" and passed where SendInRoom passes its answer code.
    /// </summary>
    private static void SendMini(MINIGAME_ID gameId, MINIGAME type, ZenDictionary data, Action onTimeOut)
    {
        data.Add("type", (int)type);
        TemplateWarpClient._wc.Send(gameId, type, data.ToStream(), onTimeOut);
    }

    /// <summary>
    /// Each card becomes an object with only "card" and "face", so CardData.suite is never sent;
    /// CardData(3, 1) becomes {"card":3,"face":1}, and an empty list gives an empty array.
    /// </summary>
    private static JSONObject Cards(List<CardData> cards)
    {
        JSONObject array = new JSONObject(JSONObject.Type.ARRAY);
        foreach (CardData card in cards)
        {
            JSONObject item = new JSONObject(JSONObject.Type.OBJECT);
            item.AddField("card", card.card);
            item.AddField("face", card.face);
            array.Add(item);
        }
        return array;
    }

    /// <summary>
    /// Keeps the order of the suites and of the cards inside each; two suites of three cards give
    /// [[c,c,c],[c,c,c]].
    /// </summary>
    private static JSONObject Suites(List<List<CardData>> suites)
    {
        JSONObject array = new JSONObject(JSONObject.Type.ARRAY);
        foreach (List<CardData> suite in suites)
        {
            array.Add(Cards(suite));
        }
        return array;
    }

    /// <summary>
    /// Sent directly rather than through SendInRoom, with only the room's id and no answer code.
    /// </summary>
    public static void GetRoomInfo(Room room, Action onTimeOut)
    {
        ZenDictionary data = new ZenDictionary();
        data.Add("roomId", room.room.id);
        TemplateWarpClient._wc.Send(WarpRequestTypeCode.GET_ROOM_INFO, data.ToStream(), onTimeOut);
    }

    /// <summary>
    /// Leaving sends no payload at all.
    /// </summary>
    public static void LeaveRoom(Action onTimeOut)
    {
        TemplateWarpClient._wc.Send(WarpRequestTypeCode.LEAVE_ROOM, null, onTimeOut);
    }

    /// <summary>
    /// The request code comes from WarpRequestTypeCode while the answer code comes from
    /// WarpNotifyTypeCode, for both the ready and the unready case.
    /// </summary>
    public static void ReadyRequest(bool ready, Action onTimeOut)
    {
        if (ready)
        {
            SendInRoom((int)WarpRequestTypeCode.SET_READY, WarpNotifyTypeCode.SET_READY, onTimeOut);
        }
        else
        {
            SendInRoom((int)WarpRequestTypeCode.SET_UNREADY, WarpNotifyTypeCode.SET_UNREADY, onTimeOut);
        }
    }

    public static void StartRequest(Action onTimeOut)
    {
        SendInRoom((int)WarpRequestTypeCode.START_MATCH, WarpNotifyTypeCode.START_MATCH, onTimeOut);
    }

    /// <summary>
    /// The selected cards go under "cards"; the answer is keyed by the TLMNDL notify code, not the
    /// request code.
    /// </summary>
    public static void TLMN_SubmitTurnRequest(List<CardData> cards, Action onTimeOut)
    {
        ZenDictionary data = new ZenDictionary();
        data.AddField("cards", Cards(cards));
        SendInRoom((int)GameRequestTypesCode_TLMNDL.SUBMIT_TURN, GameNotifyTypesCode_TLMNDL.SUBMIT_TURN, data, onTimeOut);
    }

    public static void TLMN_PassTurnRequest(Action onTimeOut)
    {
        SendInRoom((int)GameRequestTypesCode_TLMNDL.PASS_TURN, GameNotifyTypesCode_TLMNDL.PASS_TURN, onTimeOut);
    }

    public static void SAM_CancelOrRequestTurn(bool isRequest, Action onTimeOut)
    {
        if (isRequest)
        {
            SendInRoom((int)GameRequestTypesCode_SAM.REQUEST_TURN, GameNotifyTypesCode_SAM.REQUEST_TURN, onTimeOut);
        }
        else
        {
            SendInRoom((int)GameRequestTypesCode_SAM.CANCEL_TURN, GameNotifyTypesCode_SAM.CANCEL_TURN, onTimeOut);
        }
    }

    /// <summary>
    /// The caller passes the raw code; the same number is both the payload's "type" and, cast to
    /// GameRequestTypesCode_PHOM, the answer code, so one method serves both the get and the take
    /// action.
    /// </summary>
    public static void PHOM_GetOrTakeCard(int requestCode, Action onTimeOut)
    {
        SendInRoom(requestCode, (GameRequestTypesCode_PHOM)requestCode, onTimeOut);
    }

    /// <summary>
    /// The payload carries the cards being attached and, under "suite", the target suite's owner id
    /// together with its cards.
    /// </summary>
    public static void PHOM_AttachCardToSuite(PHOM_TurnData turn, Action onTimeOut)
    {
        ZenDictionary data = new ZenDictionary();
        data.AddField("cards", Cards(turn.cards));
        JSONObject suite = new JSONObject(JSONObject.Type.OBJECT);
        suite.AddField("userId", turn.suite.userId);
        suite.AddField("cards", Cards(turn.suite.cards));
        data.AddField("suite", suite);
        SendInRoom((int)GameRequestTypesCode_PHOM.ATTACH_CARD_TO_SUITE, GameRequestTypesCode_PHOM.ATTACH_CARD_TO_SUITE, data, onTimeOut);
    }

    /// <summary>
    /// Same payload shape as MAUBINH_SubmitSuite; only the game's enum differs, and the answer code
    /// is the request code itself.
    /// </summary>
    public static void PHOM_SubmitSuite(List<List<CardData>> suites, Action onTimeOut)
    {
        ZenDictionary data = new ZenDictionary();
        data.AddField("suites", Suites(suites));
        SendInRoom((int)GameRequestTypesCode_PHOM.SUBMIT_SUITE, GameRequestTypesCode_PHOM.SUBMIT_SUITE, data, onTimeOut);
    }

    public static void MAUBINH_SubmitSuite(List<List<CardData>> suites, Action onTimeOut)
    {
        ZenDictionary data = new ZenDictionary();
        data.AddField("suites", Suites(suites));
        SendInRoom((int)GameRequestTypesCode_MAUBINH.SUBMIT_SUITE, GameRequestTypesCode_MAUBINH.SUBMIT_SUITE, data, onTimeOut);
    }

    public static void MAUBINH_CancelSubmitSuite(Action onTimeOut)
    {
        SendInRoom((int)GameRequestTypesCode_MAUBINH.CANCEL_SUBMIT_SUITE, GameRequestTypesCode_MAUBINH.CANCEL_SUBMIT_SUITE, onTimeOut);
    }

    /// <summary>
    /// The bet is sent as an int under "bet".
    /// </summary>
    public static void BACAY_SetBet(int bet, Action onTimeOut)
    {
        ZenDictionary data = new ZenDictionary();
        data.Add("bet", bet);
        SendInRoom((int)GameRequestTypesCode_BACAY.USER_SET_BET, GameRequestTypesCode_BACAY.USER_SET_BET, data, onTimeOut);
    }

    /// <summary>
    /// Unlike the int bets elsewhere here, the raised amount is sent as a float under "koin".
    /// </summary>
    public static void LIENG_UserRaise(float koin, Action onTimeOut)
    {
        ZenDictionary data = new ZenDictionary();
        data.Add("koin", koin);
        SendInRoom((int)GameRequestTypesCode_LIENG.USER_RAISE, GameRequestTypesCode_LIENG.USER_RAISE, data, onTimeOut);
    }

    public static void LIENG_UserCall(Action onTimeOut)
    {
        SendInRoom((int)GameRequestTypesCode_LIENG.USER_CALL, GameRequestTypesCode_LIENG.USER_CALL, onTimeOut);
    }

    public static void LIENG_UserFold(Action onTimeOut)
    {
        SendInRoom((int)GameRequestTypesCode_LIENG.USER_FOLD, GameRequestTypesCode_LIENG.USER_FOLD, onTimeOut);
    }

    /// <summary>
    /// pot picks the door being bet on and money the amount. The answer awaited is
    /// NOTIFY_USER_SET_BET, which CASINO_GameManager receives as OnSetBet.
    /// </summary>
    public static void CASINO_SetBet(int pot, int money, Action onTimeOut)
    {
        ZenDictionary data = new ZenDictionary();
        data.Add("pot", pot);
        data.Add("bet", money);
        SendInRoom((int)GameRequestTypesCode_XOCDIA.USER_SET_BET, GameNotifyTypesCode_XOCDIA.NOTIFY_USER_SET_BET, data, onTimeOut);
    }

    public static void CASINO_ClearBet(Action onTimeOut)
    {
        SendInRoom((int)GameRequestTypesCode_XOCDIA.USER_CLEAR_BET, GameNotifyTypesCode_XOCDIA.NOTIFY_USER_CLEAR_BET, onTimeOut);
    }

    /// <summary>
    /// The players list is requested as an in-room action through UPDATE_PEERS, with its own code
    /// as both type and answer.
    /// </summary>
    public static void CASINO_GetPlayerInRoom(Action onTimeOut)
    {
        SendInRoom((int)WarpRequestTypeCode.GET_PLAYERS_IN_ROOM, WarpRequestTypeCode.GET_PLAYERS_IN_ROOM, onTimeOut);
    }

    /// <summary>
    /// The chosen lines are copied to an int array before being added under "lines".
    /// </summary>
    public static void SLOT_Spin(int mode, List<int> lines, Action onTimeOut)
    {
        ZenDictionary data = new ZenDictionary();
        data.Add("mode", mode);
        data.Add("lines", lines.ToArray());
        SendInRoom((int)GameRequestTypesCode_SLOT.START_MATCH, GameRequestTypesCode_SLOT.START_MATCH, data, onTimeOut);
    }

    public static void SLOT_GetSlotHistory(Action onTimeOut)
    {
        SendInRoom((int)GameRequestTypesCode_SLOT.GET_JACKPOT_HISTORY, GameRequestTypesCode_SLOT.GET_JACKPOT_HISTORY, onTimeOut);
    }

    public static void SLOT_GetUserHistory(Action onTimeOut)
    {
        SendInRoom((int)GameRequestTypesCode_SLOT.GET_USER_HISTORY, GameRequestTypesCode_SLOT.GET_USER_HISTORY, onTimeOut);
    }

    /// <summary>
    /// The room chat carries the room id, text, chat type and a free data string, and uses the
    /// short chatTimeOut.
    /// </summary>
    public static void SendChat(int roomId, string message, int type, string data, Action onTimeOut)
    {
        ZenDictionary chat = new ZenDictionary();
        chat.Add("roomId", roomId);
        chat.Add("message", message);
        chat.Add("chatType", type);
        chat.Add("data", data);
        TemplateWarpClient._wc.Send(WarpRequestTypeCode.CHAT, chat.ToStream(), onTimeOut, chatTimeOut);
    }

    /// <summary>
    /// The global chat sends only the message text.
    /// </summary>
    public static void SendChat(string message, Action onTimeOut)
    {
        ZenDictionary chat = new ZenDictionary();
        chat.Add("message", message);
        TemplateWarpClient._wc.Send(WarpRequestTypeCode.GLOBAL_CHAT, chat.ToStream(), onTimeOut, chatTimeOut);
    }

    /// <summary>
    /// Subscribing is the only minigame action with fields: the bet and the chip type.
    /// </summary>
    public static void MINI_Sub(MINIGAME_ID gameId, int bet, int chipType, Action onTimeOut)
    {
        ZenDictionary data = new ZenDictionary();
        data.Add("bet", bet);
        data.Add("chipType", chipType);
        SendMini(gameId, MINIGAME.SUBSCRIBE_ROOM, data, onTimeOut);
    }

    /// <summary>
    /// Sends an empty dictionary, so the payload ends up holding only "type".
    /// </summary>
    public static void MINI_UnSub(MINIGAME_ID gameId, Action onTimeOut)
    {
        SendMini(gameId, MINIGAME.UNSUBSCRIBE_ROOM, new ZenDictionary(), onTimeOut);
    }

    public static void MINI_StartMatch(MINIGAME_ID gameId, Action onTimeOut)
    {
        SendMini(gameId, MINIGAME.START_MATCH, new ZenDictionary(), onTimeOut);
    }

    public static void MINI_GetJackpotHis(MINIGAME_ID gameId, Action onTimeOut)
    {
        SendMini(gameId, MINIGAME.GET_JACKPOT_HISTORY, new ZenDictionary(), onTimeOut);
    }

    public static void MINI_GetUserHis(MINIGAME_ID gameId, Action onTimeOut)
    {
        SendMini(gameId, MINIGAME.GET_USER_HISTORY, new ZenDictionary(), onTimeOut);
    }
}
