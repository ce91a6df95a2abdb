/*
 * Keeps one client object alive across scenes that talks to the game server over a binary TCP
 * protocol and over a few HTTP form calls, and turns each server reply into a C# callback or event
 * for the UI. Outgoing requests pass through Send, which can arm a timeout coroutine keyed by the
 * request or notification name, and then SendRequest wraps the payload in a 16-byte big-endian
 * header. Incoming bytes enter through ResponseData, are buffered, and are split into response
 * frames with 9-byte headers and notification frames with 8-byte headers. Those frames go to
 * OnResponse or OnNotify, which stop the matching timeout and raise the handler. Update polls the
 * socket, sends keep-alives after silence and moves connectionState between CONNECTED, RECOVERING
 * and DISCONNECTED through the counters in incrementKeepAlives. Every lost connection ends in
 * onLostConnection, which resets the session and returns to the Main scene.
 */
using System.IO;
using UnityEngine;
using System.Net.Sockets;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using UnityEngine.SceneManagement;

/// <summary>
/// A MonoBehaviour kept across scene loads. Other code reaches the live instance through _wc, and
/// all socket work runs on Unity's main thread through Update and coroutines.
/// </summary>
public class TemplateWarpClient : MonoBehaviour
{
    /// <summary>
    /// Awake sets this to the newest instance and destroys the GameObject of the previous one, so a
    /// scene that brings its own copy replaces the old client instead of running two.
    /// </summary>
    public static TemplateWarpClient _wc;

    #region public params
    [HideInInspector]
    public string currentGame;
    [HideInInspector]
    public bool getKickedOut;
    [HideInInspector]
    public float timeToRecovery;
    [HideInInspector]
    public float timeToConnecting;
    [HideInInspector]
    public bool isInGame;
    [HideInInspector]
    public string apiToken;
    [HideInInspector]
    public bool getApiFailed;
    [HideInInspector]
    public int countPendingKeepAlives;
    /// <summary>
    /// Counts recovery attempts made in RECOVERING. Update also takes this value mod 3 to choose
    /// the flag it passes to socket_recovering.
    /// </summary>
    int countPendingRecovery;
    /// <summary>
    /// Raised when the server closes the socket or recovery times out, and lowered again by the
    /// next successful AUTH response.
    /// </summary>
    bool isRecovery = false;
    #endregion

    #region delegte for response of game server
    public delegate void ReconnectedDelegate(int resultCode);
    /// <summary>
    /// Raised with the keep-alive result code after a keep-alive reply arrives during RECOVERING
    /// and the login request has been sent again.
    /// </summary>
    public event ReconnectedDelegate OnReconnected;
    public Action<int> onReconnectDone;

    public delegate void LoginDelegate(byte[] data);

    /// <summary>
    /// Common teardown for any lost connection. It disconnects, marks the state DISCONNECTED, clears the session
    /// id and sends the user back to the Main scene with a popup. Status 3 selects the
    /// session-expired text, 2 the timeout text, 4 the general-error text, and anything else the
    /// default network text.
    /// </summary>
    public void onLostConnection(int status)
    {
        UIHelper.Loading(false);
        string reason = "M\u1ea5t k\u1ebft n\u1ed1i v\u1edbi m\u00e1y ch\u1ee7, Vui l\u00f2ng ki\u1ec3m tra l\u1ea1i \u0111\u01b0\u1eddng truy\u1ec1n";
        
        if (status == 3)
        {
            reason = "Phi\u00ean l\u00e0m vi\u1ec7c h\u1ebft h\u1ea1n, Vui l\u00f2ng \u0111\u0103ng nh\u1eadp l\u1ea1i";
        }
        else if (status == 2)
        {
            reason = "Qu\u00e1 th\u1eddi gian k\u1ebft n\u1ed1i, Vui l\u00f2ng \u0111\u0103ng nh\u1eadp l\u1ea1i";
        }
        else if (status == 4)
        {
            reason = "C\u00f3 l\u1ed7i x\u1ea3y ra. Vui l\u00f2ng \u0111\u0103ng nh\u1eadp l\u1ea1i";
        }
        
        UIHelper.Log(status + " Lost Connection", true);
        // The socket is disconnected before the state changes. DISCONNECTED keeps Update from
        // reconnecting or sending keep-alives. A session_id of 0 means later frames carry no
        // session until the next successful AUTH stores a new one.
        WarpChannel.Channel.socket_disconnect();
        connectionState = (int)WarpConnectionState.DISCONNECTED;
        WarpConfig.session_id = 0;
        Global._G.goChosser = false;
        // Main is loaded only when the user is in another scene. A drop that happens on Main keeps
        // the scene as it is and only shows the popup.
        if(SceneManager.GetActiveScene().name != "Main")
        {
            SceneManager.LoadScene("Main");
        }
        // Shown once Main has loaded, since loading it replaces the UIHelper the popup would sit on.
        DG.Tweening.DOVirtual.DelayedCall(0.5f, () => UIHelper.ShowPopup("Th\u00f4ng b\u00e1o", reason, string.Empty, null, string.Empty, null, string.Empty, null));
        
    }

    public Action<int> onForgotPasswordDone;
    public Action<int, JSONObject> onRegisterDone;
    public Action<int, JSONObject> onGetVersionConfigureDone;
    public Action<int, JSONObject> onGetDealerConfigureDone;
    public Action<int, JSONObject> onCheckLocation;

    /// <summary>
    /// Only a true argument does anything. It leads to the timeout text through
    /// onLostConnection(2), and a false argument leaves the connection untouched.
    /// </summary>
    public void sendTimeOutError(bool status)
    {
        if (status)
        {
            onLostConnection(2);
        }
    }

    /// <summary>
    /// Called from OnResponse whenever any reply carries result code 2, whatever its request type,
    /// so one expired session brings up the session-expired popup.
    /// </summary>
    public void onSessionExpired()
    {
        onLostConnection(3);
    }

    /// <summary>
    /// Handles a socket closed by the server. It clears the keep-alive counter, records the time,
    /// raises isRecovery and getKickedOut, and shows the default network text through
    /// onLostConnection(0). onLostConnection has already disconnected the channel by the time
    /// socket_close runs last.
    /// </summary>
    public void serverCloseSocket()
    {
        Debug.Log(" **************** SERVER CLOSED SOCKET *****************");
        connectionState = (int)WarpConnectionState.DISCONNECTED;
        countPendingKeepAlives = 0;
        timeToRecovery = Time.time;
        isRecovery = true;
        WarpChannel.Channel.isConnected = false;
        getKickedOut = true;
        onLostConnection(0);
        WarpChannel.Channel.socket_close();
    }

    /// <summary>
    /// Applies a money change pushed by the server. chipType 0 updates koin and any other value
    /// updates gold, and data.total is stored as the new balance, not added as a delta. For
    /// example, chipType 1, total 5000 and change 200 with type CARD set gold to 5000 and show the
    /// card top-up text with the formatted 200.
    /// </summary>
    public void onUpdatedMoneyDone(UpdatedMoneyData data)
    {
        string moneyName = string.Empty;
        string message = string.Empty;
        string changeText = Ultility.CoinToStringNoMark(data.change);
        if (data.chipType == 0)
        {
            moneyName = Global._G.chipName;
            Global._G.user.koin = data.total;
        }
        else
        {
            moneyName = Global._G.goldName;
            Global._G.user.gold = data.total;
        }
        // The on-screen balance labels are refreshed only while a list_game instance is set. The
        // stored balances in Global._G are updated either way.
        if (list_game.instance != null)
        {
            list_game.instance.gold.text = Ultility.FormatNumber(Global._G.user.gold);
            list_game.instance.koin.text = Ultility.FormatNumber(Global._G.user.koin);
        }
        // The text is chosen by data.type only when the change is positive. A change of zero or
        // less takes the deduction text at the end.
        if (data.change > 0)
        {
            if (data.type == (int)UpdateMoneyTypeCode.VIDEO_ADS)
            {
                message = "Xem video thành công, nhận thưởng " + changeText + " " + moneyName;
            }
            else if (data.type == (int)UpdateMoneyTypeCode.INVITE_FB)
            {
                message = "Mời bạn thành công, nhận thưởng " + changeText + moneyName;
            }
            else if (data.type == (int)UpdateMoneyTypeCode.SMS)
            {
                message = "Tài khoản vừa nạp thành công " + changeText + " " + moneyName + " từ giao dịch tin nhắn SMS.";
            }
            else if (data.type == (int)UpdateMoneyTypeCode.CARD)
            {
                message = "Tài khoản vừa nạp thành công " + changeText + " " + moneyName + " từ giao dịch thẻ cào.";
            }
            else if (data.type == (int)UpdateMoneyTypeCode.IAP)
            {
                message = "Tài khoản vừa nạp thành công " + changeText + " " + moneyName + " từ giao dịch IAP.";
            }
            else if (data.type == (int)UpdateMoneyTypeCode.ADMIN)
            {
                message = "Tài khoản vừa nạp thành công " + changeText + " " + moneyName + " từ hệ thống.";
            }
            else if (data.type == (int)UpdateMoneyTypeCode.TRANSFER_GOLD)
            {
                message = "Tài khoản vừa được nhận " + changeText + " " + moneyName + " từ giao dịch chuyển iCash.";
            }
            else if (data.type == (int)UpdateMoneyTypeCode.NORDETIA_CHARGING)
            {
                message = "Tài khoản vừa được nạp thành công " + changeText + " " + moneyName + " từ cổng thanh toán" + Global._G.gameName + ".";
            }
            else if (data.type == (int)UpdateMoneyTypeCode.BY_GIFT_CODE)
            {
                message = "Nhận thưởng thành công " + changeText + " " + moneyName + " từ Giftcode!";
            }
            else
            {
                message = "Tài khoản vừa nạp thành công " + changeText + " " + moneyName;
            }
        }
        else
        {
            message = "Tài khoản vừa bị trừ " + changeText + " " + moneyName + ". Liên hệ hotline để biết thêm chi tiết.";
        }
        UIHelper.ShowPopup("Thông báo", message, string.Empty, null, string.Empty, null, string.Empty, null);
    }

    /// <summary>
    /// Shows the message text from a GENERAL_MESSAGE_NOTIFICATION in the standard notice popup,
    /// unchanged.
    /// </summary>
    public void onGeneralMessageNotificationDone(GeneralMessage dataObject)
    {
        UIHelper.ShowPopup("Thông báo", dataObject.message, string.Empty, null, string.Empty, null, string.Empty, null);
    }
    #endregion

    #region events with game response to client
    //login
    public Action<int, RootUserData> onLoginDone;

    //logout
    public Action<int> onSignOutDone;

    

    //user info
    public Action<int, RootUserInfo> onGetUserInfoDone;

    //avatar
    public Action<int> onUpdateAvatarDone;

    //configure game
    public Action<int> onClaimRewardDone;
    public Action<int, RootConfig> onGetConfigDone;

    // lobby, public List & private list
    public Action<int> onJoinLobbyDone;
    /// <summary>
    /// Receives the deserialised RootRoom on SUCCESS and null on any other result code, in the same
    /// pattern as most of the response callbacks below.
    /// </summary>
    public Action<int, RootRoom> onSubscribeLobbyDone;
    public Action<int> onUnsubscribeLobbyDone;
    public Action<int> onLeaveLobbyDone;
    public Action<int, RootLobby> onListLobbiesDone;

    //room
    public Action<int, Room> onJoinRoomDone;
    public Action<int, RootRoomSlot> onGetRoomsDone;

    // PROFILE
    public Action<int, RootAchievement> onGetUserAchievementDone;
    public Action<int> onAddFriendsDone;
    public Action<int, RootFriend> onGetFriendsDone;
    public Action<int> onSentMessageDone;
    public Action<int, RootMessage> onGetMessagesDone;
    public Action<int> onChangePasswordDone;
    public Action<int> onUpdateUserInfoDone;
    public Action<int> onChangeOwnerDone;
    public Action<int, RootMessage> onReadMessageDone;
    public Action<int> onDeleteMessagesDone;
    public Action<int, RootSystemMessage> onGetSystemMessageDone;
    public Action<int> onCardTopupDone;
    public Action<int, RootTopup> onGetKoinExchangeDone;
    /// <summary>
    /// Unlike most callbacks here, this one gets an empty RootStat instead of null when the request
    /// fails, so a subscriber can read it without a null check.
    /// </summary>
    public Action<int, RootStat> onGetUserStatDone;
    public Action<int, RootAchievement> onGetDailyMissionDone;

    public Action<int, Reward> onGetDailyBonusDone;
    public Action<int, Reward> onGetAchievementBonusDone;
    public Action<int, UserMessageCount> onUserMessageCountDone;
    /// <summary>
    /// Receives the payload as a generic JSONObject from ZenMessagePack rather than as a typed
    /// class, or null on failure.
    /// </summary>
    public Action<int, JSONObject> onGetCurrentDailyLoginDone;

    //promotion
    public Action<int, PromotionConfig> onGetPromotionConfigureDone;

    //feedback
    public Action<int> onFeedbackDone;

    //iap
    public Action<int> onIAPTopupDone;

    //delete friend
    public Action<int> onDeleteFriendDone;
    /// <summary>
    /// Receives the updated UserData after a GOLD_TO_KOIN request on SUCCESS, or null when the
    /// request fails.
    /// </summary>
    public Action<int, UserData> onConvertGoldToCoinDone;
    public Action<int, CashoutData> onCashOutDone;

    /// <summary>
    /// Shared by the GET_TOP_ALLLEVEL, TOP_LEVEL_BY_GAME and TOP_GOLD responses. A subscriber
    /// cannot tell from the arguments alone which of the three answered.
    /// </summary>
    public Action<int, RootTopUser> onTopUserDone;
    public Action<int, RootCashoutHistory> onCashoutHistoryDone;
    public Action<int, RootCashout> onRewardListDone;

    //mini game: TAIXIU
    public Action<int, RootGame> onListGameDone;
    public Action<int> onSubGameDone;
    public Action<int> onUnsubGameDone;
    /// <summary>
    /// Receives the result code, the payload deserialised as TaiXiuData whatever that code is, and
    /// the raw payload bytes as well.
    /// </summary>
    public Action<int, TaiXiuData, byte[]>
        onTaiXiuRequestDone;

    public Action<int, UserData> onTransferGoldDone;
    public Action<int> onGiftCodeDone;
    public Action<int, RootCardProvider> onCardProviderConfigDone;
    public delegate void ChatDelegate(RootChatData data);
    public event ChatDelegate OnChat;
    public delegate void WorldChatDelegate(RootWorldChat data);
    public event WorldChatDelegate OnWorldChat;
    public delegate void HeadlineDelegate(RootChatData data);
    public event HeadlineDelegate OnHeadline;

    #region Notify
    /// <summary>
    /// Fed by ACTIONS_IN_LOBBY notifications. The payload is deserialised only while a handler is
    /// set.
    /// </summary>
    public Action<SlotJacpot> onActionsInLobbyDone;
    public Action<TaiXiuData> onTaiXiuNotifyDone;
    public Action<SystemMessage> onNewHeadLine;
    public delegate void KickUserDelegate(int userId);
    public event KickUserDelegate OnKickUser;
    public delegate void JoinRoomDelegate(Room data);
    public event JoinRoomDelegate OnJoinRoom;
    public delegate void LeaveRoomDelegate(int userId, int resultCode);
    /// <summary>
    /// Raised by LEAVE_ROOM and USER_UNSUBSCRIBE_ROOM notifications with the leaving user's id and
    /// result 0. The LEAVE_ROOM response also raises it, with the local user's id and the server's
    /// result code.
    /// </summary>
    public event LeaveRoomDelegate OnLeaveRoom;
    public delegate void GetRoomInfoDelegate(int requestType, int resultCode, byte[] payLoad);
    /// <summary>
    /// Gets the raw request type, result code and payload, so the room screen decodes the payload
    /// itself.
    /// </summary>
    public event GetRoomInfoDelegate OnGetRoomInfo;
    public delegate void StartMatchDelegate(byte[] payLoadBytes);
    /// <summary>
    /// Receives the raw START_MATCH payload bytes, leaving the decoding to the game screen.
    /// </summary>
    public event StartMatchDelegate OnStartMatch;
    public delegate void EndMatchDelegate(byte[] payLoadBytes);
    public event EndMatchDelegate OnEndMatch;
    public delegate void SetTurnDelegate(TurnData data);
    public event SetTurnDelegate OnSetTurn;
    public delegate void PassTurnDelegate(TurnData data);
    public event PassTurnDelegate OnPassTurn;
    public delegate void SubmitTurnDelegate(TurnData data);
    public event SubmitTurnDelegate OnSubmitTurn;
    public delegate void WhiteWinDelegate(TurnData data);
    public event WhiteWinDelegate OnWhiteWin;
    public delegate void SetReadyDelegate(TurnData data);
    public event SetReadyDelegate OnReady;
    public delegate void SetUnreadyDelegate(TurnData data);
    public event SetUnreadyDelegate OnUnready;
    public delegate void PassOwnerDelegate(TurnData data);
    public event PassOwnerDelegate OnPassOwner;
    public delegate void ChipChangedDelegate(List<UserData> data);
    /// <summary>
    /// Raised from a CHIP_CHANGE notification with the users list of a Room payload, and only when
    /// that list has at least one entry.
    /// </summary>
    public event ChipChangedDelegate OnChipChanged;
    public delegate void Dut3BichDelegate(int userId);
    public event Dut3BichDelegate OnDut3Bich;
    public delegate void Thoi3BichDelegate(int loserId, int winnerId);
    public event Thoi3BichDelegate OnThoi3Bich;
    public delegate void SubmitTurnFailedDelegate();
    /// <summary>
    /// Raised when an UPDATE_PEERS request fails with BAD_REQUEST and the BadData type is CARDS,
    /// after the submit-turn timer has been cancelled.
    /// </summary>
    public event SubmitTurnFailedDelegate OnSubmitFailed;
    public delegate void RequestTurnDelegate(TurnData turn);
    public event RequestTurnDelegate OnRequestTurn;
    public delegate void CancelTurnDelegate(TurnData turn);
    public event CancelTurnDelegate OnCancelTurn;
    public delegate void RedAlertDelegate(TurnData turn);
    public event RedAlertDelegate OnRedAlert;

    public delegate void NotifyUserSetBetDelegate(CasinoTurnData casinoTurn);
    /// <summary>
    /// When OnSetBet has a subscriber, it takes XOCDIA_NOTIFY_USER_SET_BET and OnNotifySetBet is
    /// skipped for that notification.
    /// </summary>
    public event NotifyUserSetBetDelegate OnSetBet;

    public delegate void NotifyUserClearBetDelegate(CasinoTurnData casinoTurn);
    public event NotifyUserClearBetDelegate OnClearBet;
    public delegate void RoomStateChangedDelegate(byte[] payloads, int payloadType);
    /// <summary>
    /// Receives the raw payload with the content type fixed to MESSAGE_PACK.
    /// </summary>
    public event RoomStateChangedDelegate OnRoomStateChanged;

    public delegate void GetPlayerDelegate(List<UserData> users);
    /// <summary>
    /// Fed by UPDATE_PEERS responses whose UpdatePeerData type is GET_PLAYERS, but only outside the
    /// SLOT lobby.
    /// </summary>
    public event GetPlayerDelegate OnGetPlayers;

    public delegate void SlotStartMatchDelegate(JSONObject data);
    /// <summary>
    /// Raised with the raw JSONObject of an UPDATE_PEERS response in the SLOT lobby whose type
    /// field is START_MATCH.
    /// </summary>
    public event SlotStartMatchDelegate OnSlotStart;
    public delegate void SlotHuHistoryDelegate(SLOT_ResultData data);
    public event SlotHuHistoryDelegate OnSlotHuHistory;
    public delegate void SlotUserHistoryDelegate(SLOT_ResultData data);
    /// <summary>
    /// Declared with SlotHuHistoryDelegate, so it shares that signature and the one-argument
    /// SLOT_ResultData shape.
    /// </summary>
    public event SlotHuHistoryDelegate OnSlotUserHistory;
    public delegate void SlotStartFailed();
    /// <summary>
    /// Raised when an UPDATE_PEERS request fails with XOCDIA_MIN_BET or XOCDIA_INVALID_CHIP and the
    /// BadData type is USER_READY.
    /// </summary>
    public event SlotStartFailed OnSlotStartFailed;

    #region MAUBINH EVENTS

    public delegate void UserSubmitSuiteDelegate(TurnData data);
    /// <summary>
    /// Used only when the lobby name contains MAUBINH. PHOM lobbies get OnPHOMUserSubmitSuite for
    /// the same notification type.
    /// </summary>
    public event UserSubmitSuiteDelegate OnUserSubmitSuite;
    public delegate void UserCancelSubmitSuiteDelegate(TurnData data);
    public event UserCancelSubmitSuiteDelegate OnUserCancelSubmitSuite;
    public delegate void CompareChiDelegate(MAUBINH_Chi data);
    public event CompareChiDelegate OnCompareChi;

    #endregion

    #region PHOM events
    public delegate void UserGetCardDelegate(PHOM_TurnData turn);
    public event UserGetCardDelegate OnUserGetCard;
    public delegate void UserTakeCardDelegate(PHOM_TurnData turn);
    public event UserTakeCardDelegate OnUserTakeCard;
    public delegate void AttachCardToSuiteDelegate(PHOM_TurnData turn);
    public event AttachCardToSuiteDelegate OnAttachCardToSuite;
    public delegate void PHOM_UserSubmitSuiteDelegate(PHOM_TurnData turn);
    /// <summary>
    /// Receives a PHOM_TurnData that OnNotify builds by hand from JSON, not one deserialised
    /// directly from the payload.
    /// </summary>
    public event PHOM_UserSubmitSuiteDelegate OnPHOMUserSubmitSuite;
    public delegate void CardsChangedDelegate(TurnData turn);
    public event CardsChangedDelegate OnCardsChanged;
    public delegate void SetSubmitSuiteDelegate(TurnData turn);
    public event SetSubmitSuiteDelegate OnSetSubmitSuite;
    public delegate void SetKeyTurnDelegate(TurnData turn);
    public event SetKeyTurnDelegate OnSetKeyTurn;
    public delegate void CancelKeyTurnDelegate(TurnData turn);
    public event CancelKeyTurnDelegate OnCancelKeyTurn;
    #endregion

    public delegate void UKDelegate(TurnData turn);
    public event UKDelegate OnUK;
    public delegate void ShowHandDelegate(TurnData turn);
    public event ShowHandDelegate OnShowHand;
    #region BACAY
    public delegate void NotifySetBetDelegate(CasinoTurnData turn);
    /// <summary>
    /// Reached only when OnSetBet has no subscriber. It then cancels the BACAY USER_SET_BET timer
    /// instead of the XOCDIA one.
    /// </summary>
    public event NotifySetBetDelegate OnNotifySetBet;
    public delegate void NotifyOnChickenBetDelegate(CasinoTurnData turn);
    /// <summary>
    /// The payload is deserialised before the subscriber check, so a bad payload is logged by
    /// OnNotify even when nobody listens.
    /// </summary>
    public event NotifyOnChickenBetDelegate OnNotifyChickenBet;
    #endregion
    #region LIENG
    public delegate void UserRaiseDelegate(TurnData turn);
    public event UserRaiseDelegate OnUserRaise;
    public delegate void UserCallDelegate(TurnData turn);
    public event UserCallDelegate OnUserCall;
    public delegate void UserFoldDelegate(TurnData turn);
    public event UserFoldDelegate OnUserFold;
    public delegate void CalculatePotDelegate(TurnData turn);
    public event CalculatePotDelegate OnCalculatePot;
    #endregion
    #region MINIGAME
    public delegate void MinigameResponseDelegate(Mini_RootData data);
    /// <summary>
    /// Also receives a Mini_RootData built locally, of the quit response type, when a minigame
    /// request comes back BAD_REQUEST.
    /// </summary>
    public event MinigameResponseDelegate OnMinigameResponse;
    #endregion
    public delegate void MiniRoomChangedDelegate(Mini_RootData data);
    public event MiniRoomChangedDelegate OnMiniRoomChanged;
    #endregion
    #endregion

    #region tcp client params
    /// <summary>
    /// Sets the minimum number of seconds between socket_recv polls in Update. At the default of 1,
    /// frames that arrive can wait up to about a second before they are parsed.
    /// </summary>
    public float recieveDelay = 1f;
    /// <summary>
    /// The timeout in seconds that Send uses when it is given the default of -1.
    /// </summary>
    public float recieveTimeOut = 10f;
    /// <summary>
    /// Holds the time of the last keep-alive sent or of the last response or notification received.
    /// Update measures silence from this value.
    /// </summary>
    private float tcpLastSendTime;
    /// <summary>
    /// Holds the time of the last socket_recv poll, which Update compares with recieveDelay.
    /// </summary>
    private float recieveLastTime;
    #endregion

    /// <summary>
    /// A WarpConnectionState; DISCONNECTING is never assigned in this class.
    /// </summary>
    public int connectionState = (int)WarpConnectionState.DISCONNECTED;

    /// <summary>
    /// Set by initialize and posted by getAPIToken as api_key. secretKey below is posted as
    /// api_secret.
    /// </summary>
    string apiKey;
    string secretKey;
    /// <summary>
    /// dataJSON and status below are scratch results shared by all HTTP coroutines and by
    /// OnResponse. Each coroutine sets them and calls its callback with no yield in between, so
    /// another coroutine cannot overwrite them first.
    /// </summary>
    JSONObject dataJSON;
    int status;

    #region init client

    /// <summary>
    /// Holds the argument table of the last forgotPassword call.
    /// </summary>
    private Hashtable backupParams;

    /// <summary>
    /// Stores only the API key and secret, and the host argument is not kept by this method. It
    /// must run before getAPIToken, which posts these two values.
    /// </summary>
    public void initialize(string _api, string _secret, string _host)
    {
        apiKey = _api;
        secretKey = _secret;
    }

    #endregion

    void Awake()
    {
        if (_wc != null)
        {
            Destroy(_wc.gameObject);
        }
        _wc = this;
        DontDestroyOnLoad(this.gameObject);

        // The timer table is created here, so Send and StopTimeOut must not run before Awake.
        timeOutHelper = new TimeOutHelper();
        recieveLastTime = Time.time;
    }

    /// <summary>
    /// Waits the given number of seconds in scaled game time and then runs the callback. Stopping
    /// the coroutine first cancels the callback.
    /// </summary>
    IEnumerator CreateTimeOut(float timeOutDuration, Action onTimeOut)
    {
        yield return new WaitForSeconds(timeOutDuration);
        onTimeOut();
    }

    /// <summary>
    /// Hides the loading indicator every time, then cancels the timer whose key is the argument's
    /// ToString. For an enum that key is the member name, so WarpRequestTypeCode.SET_UNREADY and
    /// WarpNotifyTypeCode.SET_UNREADY share the key SET_UNREADY. A key with no timer is simply
    /// ignored.
    /// </summary>
    void StopTimeOut(object requestType)
    {
        UIHelper.Loading(false);
        Coroutine co;
        if (timeOutHelper.TryGetValue(requestType + string.Empty, out co))
        {
            StopCoroutine(co);
            timeOutHelper.Remove(requestType + string.Empty);
        }
    }

    // Use this for initialization
    void Start()
    {
    }
    // Update is called once per frame

    void Update()
    {
        // While CONNECTING with the socket down, socket_connect is called on every frame, not
        // once. The toast appears each time such frames add up to 2 seconds.
        if (WarpChannel.Channel.isConnected == false && connectionState == (int)WarpConnectionState.CONNECTING)
        {
            timeToConnecting += Time.deltaTime;
            WarpChannel.Channel.socket_connect();
            if (timeToConnecting >= 2)
            {
                UIHelper.Toast("Kh\u00f4ng th\u1ec3 k\u1ebft n\u1ed1i v\u1edbi m\u00e1y ch\u1ee7", -130, null);
                timeToConnecting = 0f;
            }
        }
        // get packets
        if (WarpChannel.Channel.isConnected && Time.time - recieveLastTime > recieveDelay)
        {
            WarpChannel.Channel.socket_recv();
            recieveLastTime = Time.time;
        }
        var delta_time = Time.time - tcpLastSendTime;
        // Keep-alives go out after 4 s of silence while CONNECTED, and every 2 s while
        // RECOVERING. Incoming traffic resets tcpLastSendTime in OnResponse and
        // OnNotify, so a busy link sends no keep-alives.
        if ((connectionState == (int)WarpConnectionState.CONNECTED && delta_time > 4f) || (connectionState == (int)WarpConnectionState.RECOVERING && delta_time > 2))
        {
            // In recovery, every keep-alive is preceded by a socket_recovering call. Its flag is
            // true when countPendingRecovery mod 3 equals 1, which happens on counts 1, 4, 7 and
            // so on.
            if (connectionState == (int)WarpConnectionState.RECOVERING)
            {
                WarpChannel.Channel.socket_recovering((countPendingRecovery % 3) == 1);
                UIHelper.Toast("M\u1ea5t k\u1ebft n\u1ed1i t\u1edbi m\u00e1y ch\u1ee7, \u0111ang th\u1eed l\u1ea1i ..", -130,
                    null);
            }
            // The counter is raised after the send, so it counts keep-alives that are already on
            // their way and not yet answered.
            TemplateWarpRequestBuilder.sendKeepAlive();
            tcpLastSendTime = Time.time;
            incrementKeepAlives();
        }
    }

    /// <summary>
    /// Counts keep-alives that got no reply. A SEND_KEEP_ALIVE response resets both counters. In normal
    /// state, going over pendingKeepAliveIntervalsLimit closes the socket and enters recovery
    /// (RECOVERING). In recovery, going over recoveryInterval gives up through sendTimeOut.
    /// </summary>
    void incrementKeepAlives()
    {
            // In recovery, crossing the limit gives up. If recoveryInterval were 5, the sixth
            // unanswered attempt makes the counter 6, which is more than 5. It then resets the
            // counter and calls sendTimeOut, after about 12 s at the 2 s pace.
            if (connectionState == (int)WarpConnectionState.RECOVERING)
            {
                UIHelper.Log("recovering++" + countPendingRecovery, true);
                countPendingRecovery++;
                if (countPendingRecovery > WarpConfig.recoveryInterval)
                {
                    countPendingRecovery = 0;
                    sendTimeOut();
                }
            }
            else
            {
                // In normal state, crossing the limit switches to recovery. With a limit of 3 and
                // 4 s of silence per send, the fourth unanswered keep-alive, about 16 s after the
                // last traffic, closes the socket and sets RECOVERING.
                countPendingKeepAlives++;
                if (countPendingKeepAlives > WarpConfig.pendingKeepAliveIntervalsLimit)
                {
                    UIHelper.Log("reach limit keepalive", true);
                    countPendingKeepAlives = 0;
                    countPendingRecovery = 0;
                    UIHelper.Log("set status to RECOVERING", true);
                    // The socket is closed and isConnected is cleared before the state changes, so
                    // the next Update in RECOVERING starts from a torn-down link.
                    WarpChannel.Channel.socket_close();
                    WarpChannel.Channel.isConnected = false;
                    connectionState = (int)WarpConnectionState.RECOVERING;
                }
            }
    }

    /// <summary>
    /// Gives up recovery. It clears both counters, raises isRecovery and getKickedOut, and shows
    /// the timeout popup through sendTimeOutError(true), which has already disconnected the
    /// channel. The final close may then fail, and such a failure is only logged.
    /// </summary>
    void sendTimeOut()
    {
        Debug.Log("**************** SEND TIME OUT, RESET THE GAME ************");
        connectionState = (int)WarpConnectionState.DISCONNECTED;
        countPendingKeepAlives = 0;
        countPendingRecovery = 0;
        timeToRecovery = Time.time;
        isRecovery = true;
        WarpChannel.Channel.isConnected = false;
        getKickedOut = true;
        sendTimeOutError(true);
        try
        {
            WarpChannel.Channel.socket_close();
        }
        catch (Exception ex)
        {
            UIHelper.Log(this.GetType().Name + " -- sendTimeOut: " + ex.Message, true);
        }
    }

    /// <summary>
    /// Sign-out is requested before the socket is closed.
    /// </summary>
    void OnApplicationQuit()
    {
        UIHelper.Log("Application ending after " + Time.time + " seconds", true);
        TemplateWarpRequestBuilder.signOut();
        WarpChannel.Channel.socket_close();
    }

    /// <summary>
    /// The callback always runs, even on an HTTP error. In that case status is 100 and apiToken is
    /// left unchanged.
    /// </summary>
    public System.Collections.IEnumerator getAPIToken(Action<int> _callbackfunction)
    {
        string url = HttpURL.API_INITIALIZE;
        WWWForm form = new WWWForm();
        form.AddField("api_key", apiKey);
        form.AddField("api_secret", secretKey);

        WWW www = new WWW(url, form);
        yield return www;
        if (!string.IsNullOrEmpty(www.error))
        {
            Debug.Log("Error " + www.error);
            status = 100;
        }
        else
        {
            dataJSON = new JSONObject(www.text);
            status = 0;
            // The data value is turned back into text and its surrounding quotes are trimmed, so a
            // string value printed as "abc" is stored as abc.
            string tempData = dataJSON["data"].ToString();
            char[] trimChar = new char[] { '"' };
            apiToken = tempData.Trim(trimChar);
        }
        _callbackfunction(status);
    }

    //resetThePassword(username, mobile)
    public IEnumerator forgotPassword(Hashtable _params)
    {
        // The whole argument table is kept in backupParams before any field is read.
        backupParams = _params;
        string url = HttpURL.FORGOT_PASSWORD;
        WWWForm form = new WWWForm();
        form.AddField("username", _params["username"].ToString());

        // Leading zeros are stripped before sending, so 0912345678 is posted as 912345678, and a
        // value made only of zeros becomes empty.
        string mobile = _params["mobile"].ToString().TrimStart(new char[] { '0' });

        form.AddField("mobile", mobile);

        // Starts from the form's own headers so its encoding stays, then sets Content-Type and the
        // token explicitly.
        Dictionary<string, string> headers = form.headers;

        headers["Content-Type"] = "application/x-www-form-urlencoded";
        headers["token"] = this.apiToken;


        // Posting form.data with the header dictionary sends the same fields as the form while
        // carrying the extra token header.
        WWW www = new WWW(url, form.data, headers);

        yield return www;
        if (!string.IsNullOrEmpty(www.error))
        {
            status = 100;
        }
        else
        {
            dataJSON = new JSONObject(www.text);
            var statusString = dataJSON["status"].ToString();
            // int.Parse throws on a status that is not an integer, and in that case the callback
            // below is not reached.
            status = int.Parse(statusString);
        }
        if (onForgotPasswordDone != null)
        {
            onForgotPasswordDone(status);
        }
    }


    /// <summary>
    /// All three keys must be present in _params, since each one is read with ToString.
    /// checkLocation builds such a table.
    /// </summary>
    public IEnumerator getVersionConfigure(Hashtable _params)
    {
        var _osType = _params["osType"].ToString();
        var _version = _params["version"].ToString();
        var _providerCode = _params["providerCode"].ToString();

        var url = HttpURL.VERSION_CONFIGURE;
        var form = new WWWForm();
        form.AddField("os_type", _osType);
        form.AddField("version", _version);
        form.AddField("providerCode", _providerCode);
        var www = new WWW(url, form);
        yield return www;
        if (!string.IsNullOrEmpty(www.error))
        {
            Debug.Log(www.error);
            status = 100;
            dataJSON = null;
        }
        else
        {
            dataJSON = new JSONObject(www.text);
            status = 0;
        }
        if (onGetVersionConfigureDone != null)
        {
            // The callback always gets a non-null object: one parsed from the data field, or an
            // empty one when the request failed or data is missing.
            JSONObject dataObject = new JSONObject();
            if (dataJSON != null && dataJSON["data"] != null)
            {
                dataObject = new JSONObject(dataJSON["data"].ToString());
            }
            onGetVersionConfigureDone(status, dataObject);
        }
    }

    public System.Collections.IEnumerator register(Hashtable _params)
    {
        var _username = _params["username"].ToString();
        var _password = _params["password"].ToString();
        var _mobile = string.Empty;
        string url = HttpURL.REGISTER;
        // mobile is optional. A missing key leaves it empty, and an empty field is still posted,
        // so the form always has a mobile field.
        if (_params["mobile"] != null)
        {
            _mobile = _params["mobile"].ToString();
        }
        var form = new WWWForm();
        form.AddField("username", _username);
        form.AddField("password", _password);
        if (_mobile != string.Empty)
        {
            form.AddField("mobile", _mobile);
        }
        else
        {
            form.AddField("mobile", string.Empty);
        }
        // The provider, client version, platform, model, device id and referral code all come from
        // Global._G and are posted with every registration.
        form.AddField("provider_code", Global._G.providerCode);
        form.AddField("client_version", Global._G.clientVersion);
        form.AddField("platform", Global._G.platform);
        form.AddField("model", Global._G.model);
        form.AddField("device_uuid", Global._G.deviceId);

        form.AddField("refCode", Global._G.refCode);

        Dictionary<string, string> headers = form.headers;

        headers["Content-Type"] = "application/x-www-form-urlencoded";
        headers["token"] = apiToken;

        WWW www = new WWW(url, form.data, headers);
        yield return www;
        if (!string.IsNullOrEmpty(www.error))
        {
            Debug.Log(www.error);
            status = 100;
            dataJSON = null;
        }
        else
        {
            Debug.Log("REGISTER: " + www.text);
            dataJSON = new JSONObject(www.text);
            var statusString = dataJSON["status"].ToString();
            status = int.Parse(statusString);
        }
        if (onRegisterDone != null)
        {
            // The callback receives the status parsed from the reply and the whole reply object,
            // or null on an HTTP error.
            onRegisterDone(status, dataJSON);
        }
    }

    /// <summary>
    /// Requests the dealer configuration with no post data and only the token header. The status is
    /// parsed from the reply as in register, and the raw reply is passed on.
    /// </summary>
    public IEnumerator getDealerConfigure()
    {
        var url = HttpURL.DEALER_CONFIG;
        Dictionary<string, string> header = new Dictionary<string, string>();
        header.Add("token", apiToken);

        var www = new WWW(url, null, header);
        yield return www;
        if (!string.IsNullOrEmpty(www.error))
        {
            Debug.Log(www.error);
            status = 100;
            dataJSON = null;
        }
        else
        {
            Debug.Log("REGISTER: " + www.text);
            dataJSON = new JSONObject(www.text);
            var statusString = dataJSON["status"].ToString();
            status = int.Parse(statusString);
        }
        if (onGetDealerConfigureDone != null)
        {
            onGetDealerConfigureDone(status, dataJSON);
        }
    }

    /// <summary>
    /// Reads the country field of a geolocation reply into Global._G.location with its quotes
    /// trimmed, and reports the status and the reply. It then starts getVersionConfigure whatever
    /// the outcome, so the version check always follows the location check.
    /// </summary>
    public IEnumerator checkLocation()
    {
        var url = "http://ipinfo.io/geo";
        var www = new WWW(url);
        yield return www;
        if (!string.IsNullOrEmpty(www.error))
        {
            Debug.Log(www.error);
            status = 100;
            dataJSON = null;
        }
        else
        {
            dataJSON = new JSONObject(www.text);
            status = 0;
            Global._G.location = dataJSON["country"].ToString().Trim(new char[] { '"' });
        }
        if (onCheckLocation != null)
        {
            onCheckLocation(status, dataJSON);
        }
        var js = new Hashtable();
        js.Add("osType", Global._G.osType.ToString());
        js.Add("version", Global._G.clientVersion);
        js.Add("providerCode", Global._G.providerCode);
        // Started on _wc, the live instance, with the OS type, client version and provider code
        // taken from Global._G.
        StartCoroutine(_wc.getVersionConfigure(js));
    }
    #region client recieve data

    private byte[] pendingBuffer;
    /// <summary>
    /// Holds the bytes received but not yet used as whole frames. It grows by concatenation and is
    /// trimmed from the front after each parse.
    /// </summary>
    private byte[] currentData;
    /// <summary>
    /// Counts the bytes used from the start of the current snapshot during one parse. It goes back
    /// to 0 whenever currentData is trimmed or dropped.
    /// </summary>
    private int readedCount;
    /// <summary>
    /// Appends new bytes and then parses the buffer. A null or empty argument still triggers a
    /// parse of leftover bytes. The parser reads a copy, so currentData can be trimmed while the
    /// reader walks the snapshot.
    /// </summary>
    public void ResponseData(byte[] data)
    {
        if (data != null && data.Length > 0)
        {
            if (currentData == null)
            {
                currentData = data;
            }
            else
            {
                currentData = currentData.Concat(data).ToArray();
            }
            string strLog = "----------data:" + data.Length + "    currentData:" + (currentData == null ? 0 : currentData.Length);
            UIHelper.Log(strLog,false);

        }
        if (currentData == null || currentData.Length <= 0)
        {
            return;
        }
        else
        {
            // A non-null reader means a parse is already running, so a nested call only appends
            // its bytes, which are parsed on the next call.
            if (reader == null)
            {
                try
                {
                    byte[] d = new byte[currentData.Length];
                    Array.Copy(currentData, d, currentData.Length);
                    reader = new BinaryReader(new MemoryStream(d));
                    // StartCoroutine runs the parser at once up to its first yield, and the
                    // parser's own nested StartCoroutine calls do the same. Every complete frame
                    // is therefore handled before the finally block closes the stream.
                    StartCoroutine(ResponseData(reader));
                }
                catch(Exception ex)
                {
                    UIHelper.Log("ResponseData(byte[] data) throw: " + ex.Message,true);

                }
                finally
                {
                    if (reader != null)
                    {
                        reader.Close();
                    }
                    // Cleared so the next ResponseData call can start a new parse.
                    reader = null;
                }
            }
        }
    }

    /// <summary>
    /// Set only while a parse runs. The SEND_KEEP_ALIVE recovery branch in OnResponse closes and
    /// clears it to drop the rest of the buffer.
    /// </summary>
    BinaryReader reader;

    /// <summary>
    /// Reads one frame from the snapshot and recurses for the next. A response has a 9-byte header:
    /// call type, request type, result code, reserved, payload type and a 4-byte big-endian size; a
    /// notification has 8 bytes, without the result code. An incomplete frame counts nothing, and
    /// its bytes wait in currentData.
    /// </summary>
    private IEnumerator ResponseData(BinaryReader reader)
    {
        byte calltype = reader.ReadByte();
        UIHelper.Log("-----calltype: "+calltype+"        data length: "+reader.BaseStream.Length, false);
        if (calltype == (byte)WarpMessageTypeCode.RESPONSE)
        {
            var requestType = reader.ReadByte();
            var resultCode = reader.ReadByte();
            var reserved = reader.ReadByte();
            var payLoadType = reader.ReadByte();
            // The size arrives big-endian. Reversing the four bytes before BitConverter, which
            // reads host order, gives the value on a little-endian host, so 00 00 01 2C becomes 2C
            // 01 00 00 and reads as 300.
            var payLoadSizeBytes = reader.ReadBytes(4).Reverse().ToArray();
            var payLoadSize = BitConverter.ToInt32(payLoadSizeBytes, 0);
            var readableSize = (int)reader.BaseStream.Length;
            // Checks that the whole frame is present among the bytes left after earlier frames.
            // For example, a 25-byte snapshot whose first frame has a 10-byte payload passes,
            // since 19 <= 25.
            if (payLoadSize + 9 <= readableSize - readedCount)
            {
                var payLoadBytes = reader.ReadBytes(payLoadSize);
                try
                {
                    // A handler exception is logged here, so the frame still counts as used and
                    // the following frames are still parsed.
                    OnResponse(requestType, resultCode, payLoadBytes);
                }
                catch (Exception ex)
                {
                    UIHelper.Log("OnResponse throw: " + ex.Message, true);
                }
                // currentData becomes null when a recovery keep-alive reply drops the buffer
                // inside OnResponse, and parsing stops here.
                if (currentData == null)
                {
                    readedCount = 0;
                    yield break;
                }
                // Continuing the example, readedCount becomes 19 and 6 bytes remain. That is not
                // more than 9, so no further frame is tried and the 6 bytes are kept for the next
                // arrival.
                readedCount = readedCount + payLoadSize + 9;
                if (readableSize - readedCount > 9)
                {
                    StartCoroutine(ResponseData(reader));
                }
            }

        }
        else if (calltype == (byte)WarpMessageTypeCode.UPDATE)
        {
            var notifyType = reader.ReadByte();
            var reserved = reader.ReadByte();
            var payLoadType = reader.ReadByte();
            var payLoadSizeBytes = reader.ReadBytes(4).Reverse().ToArray();
            var payLoadSize = BitConverter.ToInt32(payLoadSizeBytes, 0);
            var readableSize = (int)reader.BaseStream.Length;
            // Same full-frame test as for responses, with the 8-byte notification header. OnNotify
            // catches its own exceptions, so this call needs no try block.
            if (payLoadSize + 8 <= readableSize - readedCount)
            {
                var payLoadBytes = reader.ReadBytes(payLoadSize);
                OnNotify(notifyType, payLoadBytes);
                readedCount = readedCount + payLoadSize + 8;
                if (readableSize - readedCount > 8)
                {
                    StartCoroutine(ResponseData(reader));
                }
            }
        }
        else
        {
            // An unknown call type gives no frame length to skip by, so the whole buffer is
            // discarded and counting starts again.
            currentData = null;
            readedCount = 0;
        }
        // Only the used bytes are cut from the front. A nested call trims first and resets
        // readedCount, so its callers find 0 here and do not trim again.
        if (readedCount > 0 && currentData != null && currentData.Length > 0)
        {
            currentData = currentData.Skip(readedCount).ToArray();
            readedCount = 0;
        }
        yield return 0;
    }


    /// <summary>
    /// Dispatches server-pushed events by type. Any deserialise or handler exception is caught and
    /// logged, so one bad notification does not stop the rest of the buffer. The money,
    /// general-message and Tai Xiu checks are separate ifs and can also fall into the else-if
    /// chain that starts at NOTIFY_HEADLINE_MESSAGE.
    /// </summary>
    void OnNotify(int notifyType, byte[] payLoadBytes)
    {
        try
        {
            
            tcpLastSendTime = Time.time;//reser time to send keep alive

            // UPDATE_MONEY and GENERAL_MESSAGE_NOTIFICATION are handled even when nobody
            // subscribes, since their handlers belong to this class.
            if (notifyType == (byte)WarpNotifyTypeCode.UPDATE_MONEY)
            {
                UpdatedMoneyData dataObject = ZenMessagePack.DeserializeObject<UpdatedMoneyData>(payLoadBytes);
                onUpdatedMoneyDone(dataObject);
            }
            else if (notifyType == (byte)WarpNotifyTypeCode.ACTIONS_IN_LOBBY && onActionsInLobbyDone != null)
            {
                SlotJacpot dataObject = ZenMessagePack.DeserializeObject<SlotJacpot>(payLoadBytes);
                onActionsInLobbyDone(dataObject);
            }
            if (notifyType == (byte)WarpNotifyTypeCode.GENERAL_MESSAGE_NOTIFICATION)
            {
                GeneralMessage dataObject = ZenMessagePack.DeserializeObject<GeneralMessage>(payLoadBytes);
                onGeneralMessageNotificationDone(dataObject);
            }
            if (notifyType == (byte)WarpNotifyTypeCode.TAI_XIU && onTaiXiuNotifyDone != null)
            {
                TaiXiuData dataObject = ZenMessagePack.DeserializeObject<TaiXiuData>(payLoadBytes);
                onTaiXiuNotifyDone(dataObject);
            }
            if (notifyType == (byte)WarpNotifyTypeCode.NOTIFY_HEADLINE_MESSAGE)
            {
                if (onNewHeadLine != null)
                {
                    SystemMessage dataObject = ZenMessagePack.DeserializeObject<SystemMessage>(payLoadBytes);
                    onNewHeadLine(dataObject);
                }
            }
            else if (notifyType == (byte)WarpNotifyTypeCode.JOIN_ROOM)
            {
                UIHelper.Log("------------JOIN_ROOM---------------",false);
                if (OnJoinRoom != null)
                {
                    Room roomInfo = ZenMessagePack.DeserializeObject<Room>(payLoadBytes);
                    OnJoinRoom(roomInfo);
                }
            }
            else if (notifyType == (byte)WarpNotifyTypeCode.LEAVE_ROOM)
            {
                UIHelper.Log("------------LEAVE_ROOM---------------", false);
                if (OnLeaveRoom != null)
                {
                    TurnData leaveRoomInfo = ZenMessagePack.DeserializeObject<TurnData>(payLoadBytes);
                    OnLeaveRoom(leaveRoomInfo.userId,0);
                }
            }
            else if (notifyType == (byte)WarpNotifyTypeCode.USER_UNSUBSCRIBE_ROOM)
            {
                UIHelper.Log("------------USER_UNSUBSCRIBE_ROOM---------------", false);
                if (OnLeaveRoom != null)
                {
                    TurnData leaveRoomInfo = ZenMessagePack.DeserializeObject<TurnData>(payLoadBytes);
                    OnLeaveRoom(leaveRoomInfo.userId,0);
                }
            }
            else if (notifyType == (byte)WarpNotifyTypeCode.KICK_USER)
            {
                UIHelper.Log("----------------KICK_USER----------------------",false);
                if (OnKickUser != null)
                {
                    TurnData userLeaveRoomData = ZenMessagePack.DeserializeObject<TurnData>(payLoadBytes);
                    OnKickUser(userLeaveRoomData.userId);
                }
            }
            else if (notifyType == (byte)WarpNotifyTypeCode.SET_READY)
            {
                // Cancels the timer that was armed when a ready request was sent with this
                // notification as its key.
                StopTimeOut(WarpNotifyTypeCode.SET_READY);
                UIHelper.Log("------------SET_READY---------------", false);
                if (OnReady != null)
                {
                    TurnData readyData = ZenMessagePack.DeserializeObject<TurnData>(payLoadBytes);
                    OnReady(readyData);
                }
            }
            else if (notifyType == (byte)WarpNotifyTypeCode.SET_UNREADY)
            {
                StopTimeOut(WarpNotifyTypeCode.SET_UNREADY); 
                UIHelper.Log("------------SET_UNREADY---------------", false);
                if (OnUnready != null)
                {
                    TurnData unReadyData = ZenMessagePack.DeserializeObject<TurnData>(payLoadBytes);
                    OnUnready(unReadyData);
                }
            }
            else if (notifyType == (byte)WarpNotifyTypeCode.PASS_OWNER)
            {
                UIHelper.Log("------------PASS_OWNER---------------", false);
                if (OnPassOwner != null)
                {
                    TurnData passOwnerData = ZenMessagePack.DeserializeObject<TurnData>(payLoadBytes);
                    OnPassOwner(passOwnerData);
                }
            }

            else if (notifyType == (byte)WarpNotifyTypeCode.START_MATCH)
            {
                // START_MATCH cancels its timer before the raw bytes are passed on, so the loading
                // indicator is hidden even when OnStartMatch has no subscriber.
                StopTimeOut(WarpNotifyTypeCode.START_MATCH); 
                UIHelper.Log("------------START_MATCH---------------", false);
                if (OnStartMatch != null)
                {
                    OnStartMatch(payLoadBytes);
                }
            }
            else if (notifyType == (byte)WarpNotifyTypeCode.CHIP_CHANGE)
            {
                UIHelper.Log("------------CHIP_CHANGE---------------", false);
                if (OnChipChanged != null)
                {
                    Room roomInfo = ZenMessagePack.DeserializeObject<Room>(payLoadBytes);
                    // CHIP_CHANGE reuses the Room shape and forwards only its users list. A null
                    // or empty list is logged rather than sent to subscribers.
                    if (roomInfo.users != null && roomInfo.users.Any())
                    {
                        OnChipChanged(roomInfo.users);
                    }
                    else
                    {
                        UIHelper.Log("CHIP_CHANGE: users is null or empty", true);
                    }
                }
            }
            else if (notifyType == (byte)WarpNotifyTypeCode.END_MATCH)
            {
                // Timer keys are enum names, so GameNotifyTypesCode_TLMNDL.END_MATCH matches a
                // timer armed under any enum member that is also named END_MATCH.
                StopTimeOut(GameNotifyTypesCode_TLMNDL.END_MATCH); 
                UIHelper.Log("------------END_MATCH---------------", false);
                if (OnEndMatch != null)
                {
                    OnEndMatch(payLoadBytes);
                }
            }
            else if (notifyType == (byte)WarpNotifyTypeCode.SET_TURN)
            {
                StopTimeOut(GameNotifyTypesCode_TLMNDL.SET_TURN); 
                UIHelper.Log("------------SET_TURN---------------", false);
                if (OnSetTurn != null)
                {
                    TurnData setTurnData = ZenMessagePack.DeserializeObject<TurnData>(payLoadBytes);
                    OnSetTurn(setTurnData);
                }
            }
            else if (notifyType == (byte)WarpNotifyTypeCode.PASS_TURN)
            {
                StopTimeOut(GameNotifyTypesCode_TLMNDL.PASS_TURN); 
                UIHelper.Log("------------PASS_TURN---------------", false);
                if (OnPassTurn != null)
                {
                    TurnData passTurnData = ZenMessagePack.DeserializeObject<TurnData>(payLoadBytes);
                    OnPassTurn(passTurnData);
                }
            }
            else if (notifyType == (byte)WarpNotifyTypeCode.SUBMIT_TURN)
            {
                StopTimeOut(GameNotifyTypesCode_TLMNDL.SUBMIT_TURN);
                UIHelper.Log("------------SUBMIT_TURN---------------", false);
                if (OnSubmitTurn != null)
                {
                    TurnData submitTurnData = ZenMessagePack.DeserializeObject<TurnData>(payLoadBytes);
                    OnSubmitTurn(submitTurnData);
                }
            }
            else if (notifyType == (byte)WarpNotifyTypeCode.WHITE_WIN)
            {
                UIHelper.Log("------------WHITE_WIN---------------", false);
                if (OnWhiteWin != null)
                {
                    TurnData whiteWinData = ZenMessagePack.DeserializeObject<TurnData>(payLoadBytes);
                    OnWhiteWin(whiteWinData);
                }
            }
            else if (notifyType == (byte)WarpNotifyTypeCode.CHAT_NOTIFICATION)
            {
                if (OnChat != null)
                {
                    RootChatData rootChat = ZenMessagePack.DeserializeObject<RootChatData>(payLoadBytes);
                    OnChat(rootChat);
                }
            }
            else if (notifyType == (byte)WarpNotifyTypeCode.WORLD_CHAT_NOTIFICATION)
            {
                if (OnWorldChat != null)
                {
                    RootWorldChat rootWorldChat = ZenMessagePack.DeserializeObject<RootWorldChat>(payLoadBytes);
                    OnWorldChat(rootWorldChat);
                }
            }
            else if (notifyType == (byte)WarpNotifyTypeCode.NEW_CHAT_NOTIFICATION)
            {
                if (OnHeadline != null)
                {
                    RootChatData headline = ZenMessagePack.DeserializeObject<RootChatData>(payLoadBytes);
                    OnHeadline(headline);
                }
            }
            else if (notifyType == (byte)WarpNotifyTypeCode.DUT_3_BICH)
            {
                UIHelper.Log("------------DUT_3_BICH---------------", false);
                if (OnDut3Bich != null)
                {
                    TurnData turnInfo = ZenMessagePack.DeserializeObject<TurnData>(payLoadBytes);
                    OnDut3Bich(turnInfo.userId);
                }
            }
            else if (notifyType == (byte)WarpNotifyTypeCode.THOI_3_BICH)
            {
                UIHelper.Log("------------THOI_3_BICH---------------", false);
                if (OnThoi3Bich != null)
                {
                    TurnData turnInfo = ZenMessagePack.DeserializeObject<TurnData>(payLoadBytes);
                    // THOI_3_BICH forwards only the loserId and winnerId fields of the TurnData
                    // payload.
                    OnThoi3Bich(turnInfo.loserId, turnInfo.winnerId);
                }
            }
            else if (notifyType == (byte)WarpNotifyTypeCode.REQUEST_TURN)
            {
                StopTimeOut(GameNotifyTypesCode_SAM.REQUEST_TURN);
                UIHelper.Log("------------REQUEST_TURN---------------", false);
                if (OnRequestTurn != null)
                {
                    TurnData rtData = ZenMessagePack.DeserializeObject<TurnData>(payLoadBytes);
                    OnRequestTurn(rtData);
                }
            }
            else if (notifyType == (byte)WarpNotifyTypeCode.CANCEL_TURN)
            {
                StopTimeOut(GameNotifyTypesCode_SAM.CANCEL_TURN); 
                UIHelper.Log("------------CANCEL_TURN---------------", false);
                if (OnCancelTurn != null)
                {
                    TurnData ctData = ZenMessagePack.DeserializeObject<TurnData>(payLoadBytes);
                    OnCancelTurn(ctData);
                }
            }
            else if (notifyType == (byte)WarpNotifyTypeCode.RED_ALERT)
            {
                UIHelper.Log("------------RED_ALERT---------------", false);
                if (OnRedAlert != null)
                {
                    TurnData raData = ZenMessagePack.DeserializeObject<TurnData>(payLoadBytes);
                    OnRedAlert(raData);
                }
            }
            #region Lieng
            else if (notifyType == (byte)WarpNotifyTypeCode.NOTIFY_USER_RAISE)
            {
                UIHelper.Log("----------------USER_RAISE----------------------", false);
                StopTimeOut(GameRequestTypesCode_LIENG.USER_RAISE);
                // Deserialised before the subscriber check, so a malformed payload is logged by
                // the outer catch even when nobody subscribes.
                TurnData turn = ZenMessagePack.DeserializeObject<TurnData>(payLoadBytes);
                if (OnUserRaise != null)
                {

                    OnUserRaise(turn);
                }
            }
            else if (notifyType == (byte)WarpNotifyTypeCode.NOTIFY_USER_CALL)
            {
                UIHelper.Log("----------------USER_CALL----------------------", false);
                StopTimeOut(GameRequestTypesCode_LIENG.USER_CALL);
                TurnData turn = ZenMessagePack.DeserializeObject<TurnData>(payLoadBytes);
                if (OnUserCall != null)
                {

                    OnUserCall(turn);
                }
            }
            else if (notifyType == (byte)WarpNotifyTypeCode.NOTIFY_USER_FOLD)
            {
                UIHelper.Log("----------------USER_FOLD----------------------", false);
                StopTimeOut(GameRequestTypesCode_LIENG.USER_FOLD);
                TurnData turn = ZenMessagePack.DeserializeObject<TurnData>(payLoadBytes);
                if (OnUserFold != null)
                {
                    OnUserFold(turn);
                }
            }
            else if (notifyType == (byte)WarpNotifyTypeCode.NOTIFY_CALCULATE_POT)
            {
                UIHelper.Log("----------------CALCULATE_POT----------------------", false);
                TurnData turn = ZenMessagePack.DeserializeObject<TurnData>(payLoadBytes);
                if (OnCalculatePot != null)
                {
                    OnCalculatePot(turn);
                }
            }
            #endregion
            #region MAUBINH

            else if (notifyType == (byte)WarpNotifyTypeCode.USER_SUBMIT_SUITE)
            {
                // The lobby name decides how the payload is read: MAUBINH gives a TurnData and
                // PHOM gives a PHOM_TurnData built by hand. A lobby whose name contains neither
                // drops the notification, and MAUBINH is tested first.
                if (Global._G.lobbyName.Contains("MAUBINH"))
                {
                    StopTimeOut(GameRequestTypesCode_MAUBINH.SUBMIT_SUITE);
                    UIHelper.Log("----------------USER_SUBMIT_SUITE----------------------", false);
                    TurnData turn = ZenMessagePack.DeserializeObject<TurnData>(payLoadBytes);
                    if (OnUserSubmitSuite != null)
                    {
                        OnUserSubmitSuite(turn);
                    }
                }
                #region PHOM
                else if (Global._G.lobbyName.Contains("PHOM"))
                {
                    UIHelper.Log("------------PHOM_USER_SUBMIT_SUITE---------------", false);
                    StopTimeOut(GameRequestTypesCode_PHOM.SUBMIT_SUITE);
                    if (OnPHOMUserSubmitSuite != null)
                    {
                        // The payload is read as generic JSON. userId becomes an int, and each
                        // inner list of suites becomes one List<CardData>, with every card printed
                        // back to JSON for JsonUtility. For example, suites [[a,b],[c]] gives two
                        // lists of 2 and 1 cards.
                        JSONObject dataObject = ZenMessagePack.DeserializeObject(payLoadBytes);
                        if (dataObject != null)
                        {
                            try
                            {
                                var phomTurn = new PHOM_TurnData();
                                phomTurn.userId = (int)dataObject["userId"].n;
                                phomTurn.suites = dataObject["suites"].list
                                    .Select(x =>
                                    {
                                        var suite = new List<CardData>();
                                        for (var i = 0; i < x.list.Count; i++)
                                        {
                                            suite.Add(JsonUtility.FromJson<CardData>(x[i].Print()));
                                        }
                                        return suite;
                                    }).ToList();



                                OnPHOMUserSubmitSuite(phomTurn);
                            }
                            catch (Exception ex)
                            {
                                // A parsing failure is logged here and the event is skipped
                                // without reaching the outer catch.
                                UIHelper.Log("PHOM_USER_SUBMIT_SUITE data in parsing: " + ex.Message, true);
                            }
                        }
                        else
                        {
                            UIHelper.Log("PHOM_USER_SUBMIT_SUITE data is null", true);
                        }

                    }
                }
                #endregion
            }
            else if (notifyType == (byte)WarpNotifyTypeCode.CANCEL_SUBMIT_SUITE)
            {
                StopTimeOut(GameRequestTypesCode_MAUBINH.CANCEL_SUBMIT_SUITE); 
                UIHelper.Log("----------------NOTIFY_CANCEL_SUBMIT_SUITE----------------------", false);
                TurnData turn = ZenMessagePack.DeserializeObject<TurnData>(payLoadBytes);
                if (OnUserCancelSubmitSuite != null)
                {
                    OnUserCancelSubmitSuite(turn);
                }
            }
            else if (notifyType == (byte)WarpNotifyTypeCode.COMPARE_CHI)
            {
                UIHelper.Log("----------------NOTIFY_COMPARE_CHI----------------------", false);
                MAUBINH_Chi chi = ZenMessagePack.DeserializeObject<MAUBINH_Chi>(payLoadBytes);
                if (OnCompareChi != null)
                {
                    OnCompareChi(chi);
                }
            }
            #endregion
            #region PHOM
            else if (notifyType == (byte)WarpNotifyTypeCode.USER_GET_CARD)
            {
                UIHelper.Log("------------USER_GET_CARD---------------", false);
                StopTimeOut(GameRequestTypesCode_PHOM.GET_CARD);
                if (OnUserGetCard != null)
                {
                    PHOM_TurnData turn = ZenMessagePack.DeserializeObject<PHOM_TurnData>(payLoadBytes);
                    OnUserGetCard(turn);
                }
            }
            else if (notifyType == (byte)WarpNotifyTypeCode.USER_TAKE_CARD)
            {
                UIHelper.Log("------------USER_TAKE_CARD---------------", false);
                StopTimeOut(GameRequestTypesCode_PHOM.TAKE_CARD); 
                if (OnUserTakeCard != null)
                {
                    PHOM_TurnData turn = ZenMessagePack.DeserializeObject<PHOM_TurnData>(payLoadBytes);
                    OnUserTakeCard(turn);
                }
            }
            else if (notifyType == (byte)WarpNotifyTypeCode.ATTACH_CARD_TO_SUITE)
            {
                UIHelper.Log("------------ATTACH_CARD_TO_SUITE---------------", false);
                StopTimeOut(GameRequestTypesCode_PHOM.ATTACH_CARD_TO_SUITE); 
                if (OnAttachCardToSuite != null)
                {
                    PHOM_TurnData turn = ZenMessagePack.DeserializeObject<PHOM_TurnData>(payLoadBytes);
                    OnAttachCardToSuite(turn);
                }
            }
            else if (notifyType == (byte)WarpNotifyTypeCode.CARDS_CHANGE)
            {
                UIHelper.Log("------------CARDS_CHANGE---------------", false);
                if (OnCardsChanged != null)
                {
                    TurnData turn = ZenMessagePack.DeserializeObject<TurnData>(payLoadBytes);
                    OnCardsChanged(turn);
                }
            }
            else if (notifyType == (byte)WarpNotifyTypeCode.SET_SUBMIT_SUITE)
            {
                UIHelper.Log("------------SET_SUBMIT_SUITE---------------", false);
                if (OnSetSubmitSuite != null)
                {
                    TurnData turn = ZenMessagePack.DeserializeObject<TurnData>(payLoadBytes);
                    OnSetSubmitSuite(turn);
                }
            }
            else if (notifyType == (byte)WarpNotifyTypeCode.SET_KEY_TURN)
            {
                UIHelper.Log("------------SET_KEY_TURN---------------", false);
                if (OnSetKeyTurn != null)
                {
                    TurnData turn = ZenMessagePack.DeserializeObject<TurnData>(payLoadBytes);
                    OnSetKeyTurn(turn);
                }
            }
            else if (notifyType == (byte)WarpNotifyTypeCode.CANCEL_KEY_TURN)
            {
                UIHelper.Log("------------CANCEL_KEY_TURN---------------", false);
                if (OnCancelKeyTurn != null)
                {
                    TurnData turn = ZenMessagePack.DeserializeObject<TurnData>(payLoadBytes);
                    OnCancelKeyTurn(turn);
                }
            }
            #endregion
            #region XITO
            else if (notifyType == (byte)WarpNotifyTypeCode.U_K)
            {
                UIHelper.Log("------------U_K---------------", false);
                if (OnUK != null)
                {
                    TurnData turn = ZenMessagePack.DeserializeObject<TurnData>(payLoadBytes);
                    OnUK(turn);
                }
            }
            else if (notifyType == (byte)WarpNotifyTypeCode.SHOW_HAND)
            {
                UIHelper.Log("------------SHOW_HAND---------------", false);
                if (OnShowHand != null)
                {
                    TurnData turn = ZenMessagePack.DeserializeObject<TurnData>(payLoadBytes);
                    OnShowHand(turn);
                }
            }
            #endregion
            #region BACAY
            else if (notifyType == (byte)WarpNotifyTypeCode.XOCDIA_NOTIFY_USER_SET_BET)
            {
                UIHelper.Log("------------NOTIFY_USER_SET_BET---------------", false);

                // Only one of the two bet events fires for a notification. OnSetBet is tried first
                // and cancels the XOCDIA timer before deserialising.
                if (OnSetBet != null)
                {
                    StopTimeOut(GameNotifyTypesCode_XOCDIA.NOTIFY_USER_SET_BET);
                    CasinoTurnData casinoTurn = ZenMessagePack.DeserializeObject<CasinoTurnData>(payLoadBytes);
                    OnSetBet(casinoTurn);
                }
                else if (OnNotifySetBet != null)
                {
                    CasinoTurnData casinoTurn = ZenMessagePack.DeserializeObject<CasinoTurnData>(payLoadBytes);
                    StopTimeOut(GameRequestTypesCode_BACAY.USER_SET_BET);
                    OnNotifySetBet(casinoTurn);
                }

            }
            else if (notifyType == (byte)WarpNotifyTypeCode.XOCDIA_NOTIFY_USER_CLEAR_BET)
            {
                StopTimeOut(GameNotifyTypesCode_XOCDIA.NOTIFY_USER_CLEAR_BET); 
                UIHelper.Log("------------NOTIFY_USER_CLEAR_BET---------------", false);
                if (OnClearBet != null)
                {
                    CasinoTurnData casinoTurn = ZenMessagePack.DeserializeObject<CasinoTurnData>(payLoadBytes);
                    OnClearBet(casinoTurn);
                }
            }
            else if (notifyType == (byte)WarpNotifyTypeCode.ROOM_STATE_CHANGED)
            {
                UIHelper.Log("------------ROOM_STATE_CHANGED---------------", false);
                if (OnRoomStateChanged != null)
                {
                    // The content type is fixed to MESSAGE_PACK because this path always receives
                    // MessagePack payloads.
                    OnRoomStateChanged(payLoadBytes, (int)WarpContentTypeCode.MESSAGE_PACK);
                }
            }
            else if (notifyType == (byte)WarpNotifyTypeCode.NOTIFY_MINI_ROOM_CHANGED)
            {
                UIHelper.Log("------------NOTIFY_MINI_ROOM_CHANGED---------------", false);
                if (OnMiniRoomChanged != null)
                {
                    // Mini-room changes are deserialised as Mini_RootData only while
                    // OnMiniRoomChanged has a subscriber.
                    Mini_RootData mini_RootData = ZenMessagePack.DeserializeObject<Mini_RootData>(payLoadBytes);
                    OnMiniRoomChanged(mini_RootData);
                }
            }
            else if (notifyType == (byte)WarpNotifyTypeCode.NOTIFY_ON_CHICKEN_BET)
            {
                UIHelper.Log("----------------NOTIFY_ON_CHICKEN_BET----------------------", false);
                CasinoTurnData casinoTurn = ZenMessagePack.DeserializeObject<CasinoTurnData>(payLoadBytes);
                if (OnNotifyChickenBet != null)
                {
                    OnNotifyChickenBet(casinoTurn);
                }
            }
            #endregion
        }
        catch (Exception ex)
        {
            UIHelper.Log("notifyType: " + notifyType + "---throw Exception: " + ex.Message,true);
        }
    }

    /// <summary>
    /// Routes a response frame by request type. Result code 2 first triggers the session-expired
    /// teardown, and the dispatch below still runs after it. Most branches stop the request's
    /// timer, store the result in status, and call the callback only when one is set, with
    /// deserialised data on SUCCESS and null otherwise.
    /// </summary>
    void OnResponse(int requestType, int resultCode, byte[] payLoad)
    {
        tcpLastSendTime = Time.time;//reser time to send keep alive
        if (resultCode == 2)
        {
            Debug.Log("Session Expired: INVALID_SESSION from sendKeepAlive");
            onSessionExpired();
        }
        #region Response for requests

        if (requestType == (byte)WarpRequestTypeCode.AUTH)
        {
            StopTimeOut((WarpRequestTypeCode)requestType);
            status = resultCode;
            RootUserData dataObject;
            if (status == (int)ResultCode.SUCCESS)
            {
                dataObject = ZenMessagePack.DeserializeObject<RootUserData>(payLoad);
                // The session id stored here goes into the header of every later frame built by
                // SendRequest.
                WarpConfig.session_id = dataObject.sessionid;
                if (isRecovery)
                {
                    // A successful login after a server close or a timeout ends the recovery flag.
                    isRecovery = false;
                }
            }
            else
            {
                // A failed login marks the link as down and passes null, so the caller decides
                // whether to retry or reconnect.
                WarpChannel.Channel.isConnected = false;
                connectionState = (int)WarpConnectionState.DISCONNECTED;
                dataObject = null;
            }
            if (onLoginDone != null)
            {
                onLoginDone(status, dataObject);
            }
        }
        else if (requestType == (byte)WarpRequestTypeCode.SIGNOUT)
        {
            StopTimeOut((WarpRequestTypeCode)requestType);
            if (onSignOutDone != null)
            {
                status = resultCode;
                if (resultCode == (int)ResultCode.SUCCESS)
                {
                    UnityEngine.Debug.Log("SIGNOUT DONE");
                }
                onSignOutDone(resultCode);
            }
        }
        else if (requestType == (byte)WarpRequestTypeCode.GET_USER_INFO)
        {
            StopTimeOut((WarpRequestTypeCode)requestType);
            if (onGetUserInfoDone != null)
            {
                status = resultCode;
                RootUserInfo dataObject;
                if (status == (int)ResultCode.SUCCESS)
                {
                    dataObject = ZenMessagePack.DeserializeObject<RootUserInfo>(payLoad);
                }
                else
                {
                    dataObject = null;
                }
                onGetUserInfoDone(status, dataObject);
            }
        }
        else if (requestType == (byte)WarpRequestTypeCode.UPDATE_AVATAR)
        {
            StopTimeOut((WarpRequestTypeCode)requestType); 
            if (onUpdateAvatarDone != null)
            {
                status = resultCode;
                onUpdateAvatarDone(status);
            }
        }
        else if (requestType == (byte)WarpRequestTypeCode.CLAIM_REWARD)
        {
            StopTimeOut((WarpRequestTypeCode)requestType); 
            if (onClaimRewardDone != null)
            {
                status = resultCode;
                onClaimRewardDone(status);
            }
        }
        else if (requestType == (byte)WarpRequestTypeCode.GET_CONFIG)
        {
            StopTimeOut((WarpRequestTypeCode)requestType); 
            // The callback fires only on SUCCESS. On failure the only visible effect is
            // StopTimeOut hiding the loading indicator.
            if (onGetConfigDone != null && resultCode == (int)ResultCode.SUCCESS)
            {
                status = resultCode;
                RootConfig dataObject;
                if (status == (int)ResultCode.SUCCESS)
                {
                    dataObject = ZenMessagePack.DeserializeObject<RootConfig>(payLoad);
                }
                else
                {
                    dataObject = null;
                }
                onGetConfigDone(status, dataObject);
            }
        }
        else if (requestType == (byte)WarpRequestTypeCode.JOIN_LOBBY)
        {
            StopTimeOut((WarpRequestTypeCode)requestType); 
            if (onJoinLobbyDone != null)
            {
                status = resultCode;
                onJoinLobbyDone(status);
            }
        }
        else if (requestType == (byte)WarpRequestTypeCode.SUBSCRIBE_LOBBY)
        {
            StopTimeOut((WarpRequestTypeCode)requestType);
            if (onSubscribeLobbyDone != null)
            {
                status = resultCode;
                RootRoom dataObject;
                if (status == (int)ResultCode.SUCCESS)
                {
                    dataObject = ZenMessagePack.DeserializeObject<RootRoom>(payLoad);
                }
                else
                {
                    dataObject = null;
                }
                onSubscribeLobbyDone(status, dataObject);
            }
        }
        else if (requestType == (byte)WarpRequestTypeCode.UNSUBSCRIBE_LOBBY)
        {
            StopTimeOut((WarpRequestTypeCode)requestType); 
            if (onUnsubscribeLobbyDone != null)
            {
                status = resultCode;
                onUnsubscribeLobbyDone(status);
            }
        }
        else if (requestType == (byte)WarpRequestTypeCode.LEAVE_LOBBY)
        {
            StopTimeOut((WarpRequestTypeCode)requestType); 
            if (onLeaveLobbyDone != null)
            {
                status = resultCode;
                onLeaveLobbyDone(status);
            }
        }
        else if (requestType == (byte)WarpRequestTypeCode.LIST_LOBBIES)
        {
            StopTimeOut((WarpRequestTypeCode)requestType); 
            if (onListLobbiesDone != null)
            {
                status = resultCode;
                RootLobby dataObject;
                if (status == (int)ResultCode.SUCCESS)
                {
                    dataObject = ZenMessagePack.DeserializeObject<RootLobby>(payLoad);
                }
                else
                {
                    dataObject = null;
                }
                onListLobbiesDone(status, dataObject);
            }
        }
        else if (requestType == (byte)WarpRequestTypeCode.JOIN_ROOM)
        {
            StopTimeOut((WarpRequestTypeCode)requestType);
            if (onJoinRoomDone != null)
            {
                status = resultCode;
                Room dataObject;
                if (status == (int)ResultCode.SUCCESS)
                {
                    dataObject = ZenMessagePack.DeserializeObject<Room>(payLoad);
                    
                }
                else
                {
                    dataObject = null;
                }
                onJoinRoomDone(status, dataObject);
            }
        }
        else if (requestType == (byte)WarpRequestTypeCode.GET_ROOMS)
        {
            StopTimeOut((WarpRequestTypeCode)requestType); 
            if (onGetRoomsDone != null)
            {
                status = resultCode;
                RootRoomSlot dataObject;
                if (status == (int)ResultCode.SUCCESS)
                {
                    dataObject = ZenMessagePack.DeserializeObject<RootRoomSlot>(payLoad);
                }
                else
                {
                    dataObject = null;
                }
                onGetRoomsDone(status, dataObject);
            }
        }
        else if (requestType == (byte)WarpRequestTypeCode.SEND_KEEP_ALIVE)
        {
            StopTimeOut((WarpRequestTypeCode)requestType);
            // Any keep-alive reply clears both counters, whatever its result code, which stops
            // incrementKeepAlives from moving toward recovery or timeout.
            countPendingKeepAlives = 0;
            countPendingRecovery = 0;
            if (connectionState == (int)WarpConnectionState.RECOVERING)
            {
                // Closing the shared reader and clearing currentData drops anything still
                // buffered. The parser then finds currentData null and stops after this frame.
                reader.Close();
                reader = null;
                currentData = null;
                UIHelper.Log("RECOVERING: Done!",true);
                connectionState = (int)WarpConnectionState.CONNECTED;
                // The login request is sent again on the recovered link before OnReconnected is
                // raised.
                TemplateWarpRequestBuilder.onLogin(true);
                if (OnReconnected != null)
                {
                    OnReconnected(resultCode);
                }
            }
        }
        else if (requestType == (byte)WarpRequestTypeCode.GET_USER_ACHIEVEMENT)
        {
            StopTimeOut((WarpRequestTypeCode)requestType); 
            if (onGetUserAchievementDone != null)
            {
                status = resultCode;
                RootAchievement dataObject;
                if (status == (int)ResultCode.SUCCESS)
                {
                    dataObject = ZenMessagePack.DeserializeObject<RootAchievement>(payLoad);
                }
                else
                {
                    dataObject = null;
                }
                onGetUserAchievementDone(status, dataObject);
            }
        }
        else if (requestType == (byte)WarpRequestTypeCode.ADD_FRIENDS)
        {
            StopTimeOut((WarpRequestTypeCode)requestType);
            if (onAddFriendsDone != null)
            {
                status = resultCode;
                onAddFriendsDone(status);
            }
        }
        else if (requestType == (byte)WarpRequestTypeCode.GET_FRIENDS)
        {
            StopTimeOut((WarpRequestTypeCode)requestType);
            if (onGetFriendsDone != null)
            {
                status = resultCode;
                RootFriend dataObject;
                if (status == (int)ResultCode.SUCCESS)
                {
                    dataObject = ZenMessagePack.DeserializeObject<RootFriend>(payLoad);
                }
                else
                {
                    dataObject = null;
                }
                onGetFriendsDone(status, dataObject);
            }
        }
        else if (requestType == (byte)WarpRequestTypeCode.SEND_MESSAGE)
        {
            StopTimeOut((WarpRequestTypeCode)requestType);
            if (onSentMessageDone != null)
            {
                status = resultCode;
                onSentMessageDone(status);
            }
        }
        else if (requestType == (byte)WarpRequestTypeCode.GET_MESSAGES)
        {
            StopTimeOut((WarpRequestTypeCode)requestType);
            if (onGetMessagesDone != null)
            {
                status = resultCode;
                RootMessage dataObject;
                if (status == (int)ResultCode.SUCCESS)
                {
                    dataObject = ZenMessagePack.DeserializeObject<RootMessage>(payLoad);
                }
                else
                {
                    dataObject = null;
                }
                onGetMessagesDone(status, dataObject);
            }
        }
        else if (requestType == (byte)WarpRequestTypeCode.CHANGE_PASS)
        {
            StopTimeOut((WarpRequestTypeCode)requestType);
            if (onChangePasswordDone != null)
            {
                status = resultCode;
                onChangePasswordDone(status);
            }
        }
        else if (requestType == (byte)WarpRequestTypeCode.UPDATE_INFO)
        {
            StopTimeOut((WarpRequestTypeCode)requestType); 
            if (onUpdateUserInfoDone != null)
            {
                status = resultCode;
                onUpdateUserInfoDone(status);
            }
        }
        else if (requestType == (byte)WarpRequestTypeCode.CHANGE_OWNER)
        {
            StopTimeOut((WarpRequestTypeCode)requestType); 
            if (onChangeOwnerDone != null)
            {
                status = resultCode;
                onChangeOwnerDone(status);
            }
        }
        else if (requestType == (byte)WarpRequestTypeCode.READ_MESSAGE)
        {
            StopTimeOut((WarpRequestTypeCode)requestType); 
            if (onReadMessageDone != null)
            {
                status = resultCode;
                RootMessage dataObject;
                if (status == (int)ResultCode.SUCCESS)
                {
                    dataObject = ZenMessagePack.DeserializeObject<RootMessage>(payLoad);
                }
                else
                {
                    dataObject = null;
                }
                onReadMessageDone(status, dataObject);
            }
        }
        else if (requestType == (byte)WarpRequestTypeCode.DELETE_MESSAGES)
        {
            StopTimeOut((WarpRequestTypeCode)requestType);
            if (onDeleteMessagesDone != null)
            {
                status = resultCode;
                onDeleteMessagesDone(status);
            }
        }
        else if (requestType == (byte)WarpRequestTypeCode.GET_SYSTEM_MESSAGE)
        {
            StopTimeOut((WarpRequestTypeCode)requestType); 
            if (onGetSystemMessageDone != null)
            {
                status = resultCode;
                RootSystemMessage dataObject;
                if (status == (int)ResultCode.SUCCESS)
                {
                    dataObject = ZenMessagePack.DeserializeObject<RootSystemMessage>(payLoad);
                }
                else
                {
                    dataObject = null;
                }
                onGetSystemMessageDone(status, dataObject);
            }
        }
        else if (requestType == (byte)(WarpRequestTypeCode.CARD_TOPUP))
        {
            StopTimeOut((WarpRequestTypeCode)(requestType));
            if (onCardTopupDone != null)
            {
                status = resultCode;
                onCardTopupDone(status);
            }
        }
        else if (requestType == (byte)WarpRequestTypeCode.GET_KOIN_EXCHANGE)
        {
            StopTimeOut((WarpRequestTypeCode)requestType);
            if (onGetKoinExchangeDone != null)
            {
                status = resultCode;
                RootTopup dataObject;
                if (status == (int)ResultCode.SUCCESS)
                {
                    dataObject = ZenMessagePack.DeserializeObject<RootTopup>(payLoad);
                }
                else
                {
                    dataObject = null;
                }
                onGetKoinExchangeDone(status, dataObject);
            }
        }
        //GET_TOP_ALLLEVEL
        else if (requestType == (byte)WarpRequestTypeCode.GET_TOP_ALLLEVEL)
        {
            StopTimeOut((WarpRequestTypeCode)requestType);
            if (onTopUserDone != null)
            {
                status = resultCode;
                RootTopUser dataObject;
                if (status == (int)ResultCode.SUCCESS)
                {
                    dataObject = ZenMessagePack.DeserializeObject<RootTopUser>(payLoad);
                }
                else
                {
                    dataObject = null;
                }
                onTopUserDone(status, dataObject);
            }
        }
        //GetCashoutHistory
        else if (requestType == (byte)(WarpRequestTypeCode.CASHOUT_HISTORY))
        {
            StopTimeOut((WarpRequestTypeCode)(requestType));
            if (onCashoutHistoryDone != null)
            {
                status = resultCode;
                RootCashoutHistory dataObject;
                if (status == (int)ResultCode.SUCCESS)
                {
                    dataObject = ZenMessagePack.DeserializeObject<RootCashoutHistory>(payLoad);

                }
                else
                {
                    dataObject = null;
                }
                onCashoutHistoryDone(status, dataObject);
            }
        }
        else if (requestType == (byte)WarpRequestTypeCode.GET_USER_STAT)
        {
            StopTimeOut((WarpRequestTypeCode)requestType); 
            if (onGetUserStatDone != null)
            {
                status = resultCode;
                RootStat dataObject;
                if (status == (int)ResultCode.SUCCESS)
                {
                    dataObject = ZenMessagePack.DeserializeObject<RootStat>(payLoad);
                }
                else
                {
                    // Failure passes an empty RootStat instead of null, as the field comment above
                    // notes for subscribers.
                    dataObject = new RootStat();
                }
                onGetUserStatDone(status, dataObject);
            }
        }
        else if (requestType == (byte)WarpRequestTypeCode.GET_DAILY_MISSION)
        {
            StopTimeOut((WarpRequestTypeCode)requestType);
            if (onGetDailyMissionDone != null)
            {
                status = resultCode;
                RootAchievement dataObject;
                if (status == (int)ResultCode.SUCCESS)
                {
                    dataObject = ZenMessagePack.DeserializeObject<RootAchievement>(payLoad);
                }
                else
                {
                    dataObject = null;
                }
                onGetDailyMissionDone(status, dataObject);
            }
        }
        //GET_DAILY_BONUS
        else if (requestType == (byte)WarpRequestTypeCode.GET_DAILY_BONUS)
        {
            StopTimeOut((WarpRequestTypeCode)requestType);
            if (onGetDailyBonusDone != null)
            {
                status = resultCode;
                Reward dataObject;
                if (status == (int)ResultCode.SUCCESS)
                {
                    dataObject = ZenMessagePack.DeserializeObject<Reward>(payLoad);

                }
                else
                {
                    dataObject = null;
                }
                onGetDailyBonusDone(status,dataObject);
            }
        }
        else if (requestType == (byte)WarpRequestTypeCode.GET_ACHIEVEMENT_BONUS)
        {
            StopTimeOut((WarpRequestTypeCode)requestType);
            if (onGetAchievementBonusDone != null)
            {
                status = resultCode;
                Reward dataObject;
                if (status == (int)ResultCode.SUCCESS)
                {
                    dataObject = ZenMessagePack.DeserializeObject<Reward>(payLoad);

                }
                else
                {
                    dataObject = null;
                }
                onGetAchievementBonusDone(status, dataObject);
            }
        }
        //GET_USER_MESSAGE_COUNT
        else if (requestType == (byte)WarpRequestTypeCode.GET_USER_MESSAGE_COUNT)
        {
            StopTimeOut((WarpRequestTypeCode)requestType);
            if (onUserMessageCountDone != null)
            {
                status = resultCode;
                UserMessageCount dataObject;
                if (status == (int)ResultCode.SUCCESS)
                {
                    dataObject = ZenMessagePack.DeserializeObject<UserMessageCount>(payLoad);

                }
                else
                {
                    dataObject = null;
                }
                onUserMessageCountDone(status, dataObject);
            }
        }
        //CURRENT_DAILY_LOGIN
        else if (requestType == (byte)WarpRequestTypeCode.CURRENT_DAILY_LOGIN)
        {
            StopTimeOut((WarpRequestTypeCode)requestType);
            if (onGetCurrentDailyLoginDone != null)
            {
                status = resultCode;
                JSONObject dataObject;
                if (status == (int)ResultCode.SUCCESS)
                {
                    dataObject = ZenMessagePack.DeserializeObject(payLoad);
                    Debug.Log("DATA: " + dataObject);
                }
                else
                {
                    dataObject = null;
                }
                onGetCurrentDailyLoginDone(status, dataObject);
            }
        }

        else if (requestType == (byte)WarpRequestTypeCode.PROMOTION_CONFIGURE)
        {
            StopTimeOut((WarpRequestTypeCode)requestType);
            if (onGetPromotionConfigureDone != null)
            {
                status = resultCode;
                PromotionConfig dataObject;
                if (status == (int)ResultCode.SUCCESS)
                {
                    dataObject = ZenMessagePack.DeserializeObject<PromotionConfig>(payLoad);
                }
                else
                {
                    dataObject = null;
                }
                onGetPromotionConfigureDone(status, dataObject);
            }
        }
        else if (requestType == (byte)WarpRequestTypeCode.FEEDBACK)
        {
            StopTimeOut((WarpRequestTypeCode)requestType);
            if (onFeedbackDone != null)
            {
                Debug.Log("FEEDBACK DONE");
                status = resultCode;
                onFeedbackDone(status);
            }
        }
        else if (requestType == (byte)WarpRequestTypeCode.IAP_TOPUP)
        {
            StopTimeOut((WarpRequestTypeCode)requestType);
            if (onIAPTopupDone != null)
            {
                status = resultCode;
                onIAPTopupDone(status);
            }
        }
        else if (requestType == (byte)(WarpRequestTypeCode.DELETE_FRIEND))
        {
            StopTimeOut((WarpRequestTypeCode)(requestType));
            if (onDeleteFriendDone != null)
            {
                status = resultCode;
                onDeleteFriendDone(status);
            }
        }
        else if (requestType == (byte)WarpRequestTypeCode.TOP_LEVEL_BY_GAME)
        {
            StopTimeOut((WarpRequestTypeCode)requestType);
            if (onTopUserDone != null)
            {
                status = resultCode;
                RootTopUser dataObject;
                if (status == (int)ResultCode.SUCCESS)
                {
                    dataObject = ZenMessagePack.DeserializeObject<RootTopUser>(payLoad);
                }
                else
                {
                    dataObject = null;
                }
                onTopUserDone(status, dataObject);
            }
        }
        else if (requestType == (byte)WarpRequestTypeCode.GOLD_TO_KOIN)
        {
            StopTimeOut((WarpRequestTypeCode)requestType);
            if (onConvertGoldToCoinDone != null)
            {
                status = resultCode;
                UserData dataObject;
                if (status == (int)ResultCode.SUCCESS)
                {
                    dataObject = ZenMessagePack.DeserializeObject<UserData>(payLoad);
                }
                else
                {
                    dataObject = null;
                }
                onConvertGoldToCoinDone(status, dataObject);
            }
        }
        else if (requestType == (byte)WarpRequestTypeCode.CASHOUT)
        {
            StopTimeOut((WarpRequestTypeCode)requestType);
            if (onCashOutDone != null)
            {
                status = resultCode;
                CashoutData dataObject;
                if (status == (int)ResultCode.SUCCESS)
                {
                    dataObject = ZenMessagePack.DeserializeObject<CashoutData>(payLoad);
                }
                else
                {
                    dataObject = null;
                }
                onCashOutDone(status, dataObject);
            }
        }
        else if (requestType == (byte)WarpRequestTypeCode.TOP_GOLD)
        {
            StopTimeOut((WarpRequestTypeCode)requestType);
            if (onTopUserDone != null)
            {
                status = resultCode;
                RootTopUser dataObject;
                if (status == (int)ResultCode.SUCCESS)
                {
                    dataObject = ZenMessagePack.DeserializeObject<RootTopUser>(payLoad);
                }
                else
                {
                    dataObject = null;
                }
                onTopUserDone(status, dataObject);
            }
        }
        else if (requestType == (byte)WarpRequestTypeCode.REWARD_LIST)
        {
            StopTimeOut((WarpRequestTypeCode)requestType);
            if (onRewardListDone != null)
            {
                status = resultCode;
                RootCashout dataObject;
                if (status == (int)ResultCode.SUCCESS)
                {
                    dataObject = ZenMessagePack.DeserializeObject<RootCashout>(payLoad);
                }
                else
                {
                    dataObject = null;
                }
                onRewardListDone(status, dataObject);
            }
        }
        else if (requestType == (byte)WarpRequestTypeCode.LIST_GAMES)
        {
            StopTimeOut((WarpRequestTypeCode)requestType);
            if (onListGameDone != null)
            {
                status = resultCode;
                RootGame dataObject;
                if (status == (int)ResultCode.SUCCESS)
                {
                    dataObject = ZenMessagePack.DeserializeObject<RootGame>(payLoad);
                }
                else
                {
                    dataObject = null;
                }
                onListGameDone(status, dataObject);

            }
        }
        else if (requestType == (byte)WarpRequestTypeCode.SUBSCRIBE_GAME)
        {
            StopTimeOut((WarpRequestTypeCode)requestType);
            if (onSubGameDone != null)
            {
                status = resultCode;
                onSubGameDone(status);
            }
        }
        else if (requestType == (byte)WarpRequestTypeCode.UNSUBSCRIBE_GAME)
        {
            StopTimeOut((WarpRequestTypeCode)requestType);
            if (onUnsubGameDone != null)
            {
                status = resultCode;
                onUnsubGameDone(status);
            }
        }
        else if (requestType == (byte)WarpRequestTypeCode.TAI_XIU)
        {
            StopTimeOut((WarpRequestTypeCode)requestType);
            if (onTaiXiuRequestDone != null)
            {
                status = resultCode;
                // The payload is deserialised whatever the result code and passed along with the
                // raw bytes.
                TaiXiuData dataObject = ZenMessagePack.DeserializeObject<TaiXiuData>(payLoad);
                onTaiXiuRequestDone(status, dataObject, payLoad);
            }
        }
        else if (requestType == (byte)WarpRequestTypeCode.TRANSFER_GOLD)
        {
            StopTimeOut((WarpRequestTypeCode)requestType);
            if (onTransferGoldDone != null)
            {
                status = resultCode;
                UserData userData;
                if (status == (int)ResultCode.SUCCESS)
                {
                    userData = ZenMessagePack.DeserializeObject<UserData>(payLoad);
                }
                else
                {
                    userData = null;
                }
                onTransferGoldDone(status, userData);
            }
        }
        else if (requestType == (byte)WarpRequestTypeCode.GIFT_CODE)
        {
            StopTimeOut((WarpRequestTypeCode)requestType);
            if (onGiftCodeDone != null)
            {
                status = resultCode;
                onGiftCodeDone(status);
            }
        }
        else if (requestType == (byte)WarpRequestTypeCode.GET_CARD_PROVIDER_CONFIG)
        {
            print("GET_CARD_PROVIDER_CONFIG");
            StopTimeOut((WarpRequestTypeCode)requestType);
            if (onCardProviderConfigDone != null)
            {
                status = resultCode;
                RootCardProvider dataObject;
                if (status == (int)ResultCode.SUCCESS)
                {
                    dataObject = ZenMessagePack.DeserializeObject<RootCardProvider>(payLoad);
                }
                else
                {
                    dataObject = null;
                }
                onCardProviderConfigDone(status, dataObject);
            }
        }

        else if (requestType == (byte)WarpRequestTypeCode.GET_ROOM_INFO)
        {
            StopTimeOut((WarpRequestTypeCode)requestType);
            UIHelper.Log("------------GET_ROOM_INFO---------------", false);
            if (OnGetRoomInfo != null)
            {
                OnGetRoomInfo(requestType, resultCode, payLoad);
            }
        }
        else if (requestType == (byte)WarpRequestTypeCode.LEAVE_ROOM)
        {
            StopTimeOut((WarpRequestTypeCode)requestType);
            UIHelper.Log("------------LEAVE_ROOM_request---------------", false);
            if (OnLeaveRoom != null)
            {
                // Raised with the local user's id, so room screens handle their own leave the same
                // way as a LEAVE_ROOM notification.
                OnLeaveRoom(Global._G.user.id, resultCode);
            }
        }
        // This is a separate if, not part of the chain above. Here UPDATE_PEERS and the minigame
        // request types are checked, and any other type falls through both.
        if (requestType == (byte)WarpRequestTypeCode.UPDATE_PEERS)
        {
            if (resultCode == (int)ResultCode.SUCCESS)
            {
                // Here the lobby name must equal SLOT exactly, while OnNotify tests lobby names
                // with Contains.
                if (Global._G.lobbyName == ("SLOT"))
                {
                    JSONObject dataObject = ZenMessagePack.DeserializeObject(payLoad);
                    if (dataObject == null)
                    {
                        UIHelper.Log("OnResponse: slot data is null", true);
                    }
                    // A null dataObject is logged above but still indexed here. The exception is
                    // caught around OnResponse, so the frame is still consumed.
                    if ((int)dataObject["type"].n == (int)GameRequestTypesCode_SLOT.START_MATCH)
                    {
                        StopTimeOut(GameRequestTypesCode_SLOT.START_MATCH);
                        UIHelper.Log("------------GameRequestTypesCode_SLOT.START_MATCH---------------", false);
                        if (OnSlotStart != null)
                        {
                            OnSlotStart(dataObject);
                        }
                    }
                    else if ((int)dataObject["type"].n == (int)GameRequestTypesCode_SLOT.GET_JACKPOT_HISTORY)
                    {
                        StopTimeOut(GameRequestTypesCode_SLOT.GET_JACKPOT_HISTORY);
                        UIHelper.Log("------------GameRequestTypesCode_SLOT.GET_JACKPOT_HISTORY---------------", false);
                        SLOT_ResultData d_object = ZenMessagePack.DeserializeObject<SLOT_ResultData>(payLoad);
                        if (OnSlotHuHistory != null)
                        {
                            OnSlotHuHistory(d_object);
                        }
                    }
                    else if ((int)dataObject["type"].n == (int)GameRequestTypesCode_SLOT.GET_USER_HISTORY)
                    {
                        StopTimeOut(GameRequestTypesCode_SLOT.GET_USER_HISTORY);
                        UIHelper.Log("------------GameRequestTypesCode_SLOT.GET_USER_HISTORY---------------", false);
                        SLOT_ResultData d_object = ZenMessagePack.DeserializeObject<SLOT_ResultData>(payLoad);
                        if (OnSlotUserHistory != null)
                        {
                            OnSlotUserHistory(d_object);
                        }
                    }
                }
                else
                {
                    var dataObject = ZenMessagePack.DeserializeObject<UpdatePeerData>(payLoad);
                    // Outside the SLOT lobby only GET_PLAYERS peer updates are acted on, and they
                    // cancel the GET_PLAYERS_IN_ROOM timer.
                    if (dataObject.type == (byte)GAME_MESSAGETYPE.GET_PLAYERS)
                    {
                        StopTimeOut(WarpRequestTypeCode.GET_PLAYERS_IN_ROOM);
                        UIHelper.Log("------------GET_PLAYERS_IN_ROOM---------------", false);
                        if (OnGetPlayers != null)
                        {
                            OnGetPlayers(dataObject.users);
                        }
                    }
                }
            }
            else if (resultCode == 32)
            {

                StopTimeOut(GameNotifyTypesCode_XOCDIA.NOTIFY_USER_SET_BET);
                BadData data = ZenMessagePack.DeserializeObject<BadData>(payLoad);
                if (data.type == (byte)GAME_MESSAGETYPE.CHIP)
                {
                    UIHelper.Toast("B\u1ea1n kh\u00f4ng th\u1ec3 \u0111\u1eb7t qu\u00e1 3 c\u1eeda", -130, null);
                }
            }

            else if (resultCode == (byte)ResultCode.BAD_REQUEST)
            {
                UIHelper.Log("------------BAD_REQUEST---------------", false);
                BadData data = ZenMessagePack.DeserializeObject<BadData>(payLoad);
                if (data.type == (byte)GAME_MESSAGETYPE.ROOM_MASTER)
                {
                    // Cancels the SET_UNREADY timer through WarpRequestTypeCode, which matches a
                    // timer armed under WarpNotifyTypeCode.SET_UNREADY because the keys are names.
                    StopTimeOut(WarpRequestTypeCode.SET_UNREADY); 
                    UIHelper.Toast("\u0110ang trong v\u00e1n ch\u01a1i, kh\u00f4ng th\u1ec3 b\u1ecf s\u1eb5n s\u00e0ng", -130, null);
                }
                else if (data.type == (byte)GAME_MESSAGETYPE.CARDS)
                {
                    StopTimeOut(GameNotifyTypesCode_TLMNDL.SUBMIT_TURN);
                    UIHelper.Toast("\u0110\u00e1nh b\u00e0i kh\u00f4ng h\u1ee3p l\u1ec7", -130, null);
                    if (OnSubmitFailed != null)
                    {
                        OnSubmitFailed();
                    }
                }
                else if (data.type == (byte)GAME_MESSAGETYPE.PASS_TURN)
                {
                    StopTimeOut(GameNotifyTypesCode_TLMNDL.PASS_TURN);
                    UIHelper.Toast("Kh\u00f4ng th\u1ec3 b\u1ecf l\u01b0\u1ee3t", -130, null);
                }
                else if (data.type == (byte)GAME_MESSAGETYPE.USER_READY)
                {
                    StopTimeOut(WarpNotifyTypeCode.START_MATCH); 
                    // The desc text picks the toast: a desc containing the word enough selects the
                    // first message, and any other desc selects the second.
                    UIHelper.Toast(data.desc.Contains("enough") ? "Ch\u01b0a \u0111\u1ee7 ng\u01b0\u1eddi ch\u01a1i" : "Ng\u01b0\u1eddi ch\u01a1i ch\u01b0a s\u1eb5n s\u00e0ng", -130,
                        null);
                }
                #region PHOM
                else if (data.type == (byte)GAME_MESSAGETYPE.PHOM_NOT_VALID_SUITE
                    || data.type == (byte)GAME_MESSAGETYPE.PHOM_NOT_ENOUGH_CARD)
                {
                    StopTimeOut(GameRequestTypesCode_PHOM.TAKE_CARD);
                    UIHelper.Toast("Kh\u00f4ng th\u1ec3 \u0103n \u0111\u01b0\u1ee3c", -130, null);
                }
                else if (data.type == (byte)GAME_MESSAGETYPE.PHOM_NOT_VALID_SEQUENCE)
                {
                    StopTimeOut(GameRequestTypesCode_PHOM.GET_CARD);
                    UIHelper.Toast("Kh\u00f4ng th\u1ec3 b\u1ed1c \u0111\u01b0\u1ee3c", -130, null);
                }
                else if (data.type == (byte)GAME_MESSAGETYPE.PHOM_NOT_SAME_COLOR)
                {
                    StopTimeOut(GameRequestTypesCode_PHOM.ATTACH_CARD_TO_SUITE);
                    UIHelper.Toast("Kh\u00f4ng th\u1ec3 g\u1eedi \u0111\u01b0\u1ee3c", -130, null);
                }
                else if (data.type == (byte)GAME_MESSAGETYPE.PHOM_INVALID_SUITE)
                {
                    StopTimeOut(GameRequestTypesCode_PHOM.SUBMIT_SUITE);
                    UIHelper.Toast("Ph\u1ecfm ko h\u1ee3p l\u1ec7", -130, null);
                }
                #endregion
                else
                {
                    // Any other BadData type is logged with its desc and shown as a generic toast
                    // that carries the type number.
                    UIHelper.Log("BAD_REQUEST: (" + data.type + ")" + data.desc, true);
                    UIHelper.Toast("C\u00f3 l\u1ed7i x\u1ea3y ra, vui l\u00f2ng th\u1eed l\u1ea1i ("+data.type+")", -130, null);
                }
            }
            else if (resultCode == (byte)ResultCode.BAD_REQUEST_GAME_STARTED)
            {

                // The set-bet timer is cancelled for every game-started rejection, not only for
                // CHIP ones.
                StopTimeOut(GameNotifyTypesCode_XOCDIA.NOTIFY_USER_SET_BET);
                UIHelper.Log("------------ROOM_STARTED---------------", false);
                BadData data = ZenMessagePack.DeserializeObject<BadData>(payLoad);
                if (data.type == (byte)GAME_MESSAGETYPE.CHIP)
                {
                    StopTimeOut(GameNotifyTypesCode_XOCDIA.NOTIFY_USER_SET_BET); 
                    UIHelper.Toast("Hi\u1ec7n t\u1ea1i ch\u01b0a th\u1ec3 \u0111\u1eb7t c\u1eeda", -130, null);
                }
            }
            else if (resultCode == (byte)ResultCode.XOCDIA_MAX_BET)
            {

                StopTimeOut(GameNotifyTypesCode_XOCDIA.NOTIFY_USER_SET_BET); 
                UIHelper.Log("------------INVALID_CHIP_MAX_BET---------------", false);
                BadData data = ZenMessagePack.DeserializeObject<BadData>(payLoad);
                if (data.type == (byte)GAME_MESSAGETYPE.CHIP)
                {
                    StopTimeOut(GameNotifyTypesCode_XOCDIA.NOTIFY_USER_SET_BET); 
                    UIHelper.Toast("Kh\u00f4ng \u0111\u1ee7 ti\u1ec1n", -130, null);
                }
            }
            else if (resultCode == (byte)ResultCode.XOCDIA_MIN_BET || resultCode == (byte)ResultCode.XOCDIA_INVALID_CHIP)
            {
                StopTimeOut(GameNotifyTypesCode_XOCDIA.NOTIFY_USER_SET_BET); 
                UIHelper.Log("------------INVALID_CHIP_MIN_BET | INVALID_CHIP---------------", false);
                BadData data = ZenMessagePack.DeserializeObject<BadData>(payLoad);
                if (data.type == (byte)GAME_MESSAGETYPE.CHIP)
                {
                    StopTimeOut(GameNotifyTypesCode_XOCDIA.NOTIFY_USER_SET_BET); 
                    UIHelper.Toast("Kh\u00f4ng \u0111\u1ee7 ti\u1ec1n", -130, null);
                }

                // This check is separate from the CHIP one above, so a USER_READY rejection on a
                // slot start also raises OnSlotStartFailed.
                if (data.type == (byte)GAME_MESSAGETYPE.USER_READY)
                {
                    StopTimeOut(GameRequestTypesCode_SLOT.START_MATCH);
                    UIHelper.Toast("Kh\u00f4ng \u0111\u1ee7 ti\u1ec1n", -130, null);
                    if (OnSlotStartFailed != null)
                    {
                        OnSlotStartFailed();
                    }
                }
            }
        }
        else if (requestType == (byte)WarpRequestTypeCode.MINIGAME_AI ||
            requestType == (byte)WarpRequestTypeCode.MINIGAME_CAROSCORE
            || requestType == (byte)WarpRequestTypeCode.MINIGAME_BACAY)
        {
            if (resultCode == (int)ResultCode.SUCCESS)
            {
                Mini_RootData dataObject = ZenMessagePack.DeserializeObject<Mini_RootData>(payLoad);
                // (MINIGAME)dataObject.type turns the reply type into the enum whose member name
                // keyed the timer.
                StopTimeOut((MINIGAME)dataObject.type);
                if (OnMinigameResponse != null)
                {
                    OnMinigameResponse(dataObject);
                }
            }
            else if (resultCode == (int)ResultCode.NOT_ENOUGH_MONEY)
            {
                BadData error = ZenMessagePack.DeserializeObject<BadData>(payLoad);
                // The toast is reparented to UIHelper's current canvas, and the timer is chosen by
                // the type in the error payload.
                UIHelper.Toast("Kh\u00f4ng \u0111\u1ee7 ti\u1ec1n", -130, null).gameObject.transform.SetParent(UIHelper.instance.currentCanvas.transform);
                StopTimeOut((MINIGAME)error.type);
            }
            else if (resultCode == (int)ResultCode.BAD_REQUEST)
            {
                // Bad requests are reported through OnMinigameResponse as a Mini_RootData of the
                // quit response type, so the minigame screen can reset.
                Mini_RootData error = new Mini_RootData();
                error.type = (int)ZoneCommand.FE_MINI_GAME_DETAIL_QUIT_RESPONSE;
                if (OnMinigameResponse != null)
                {
                    OnMinigameResponse(error);
                }
                UIHelper.Toast("C\u00f3 l\u1ed7i x\u1ea3y ra. Vui l\u00f2ng th\u1eed l\u1ea1i...", -130, null).gameObject.transform.SetParent(UIHelper.instance.currentCanvas.transform);
            }
            else
            {
                // Other result codes are only logged, with the request type shown through
                // MINIGAME_ID.
                UIHelper.Log("MINIGAME requestType: " + (MINIGAME_ID)requestType + "    resultCode: " + resultCode,true);
            }
        }

        #endregion
    }
    #endregion

    #region send request to server
    /// <summary>
    /// Builds one request frame with a 16-byte header: call type, request type, session id, request
    /// id, reserved, payload type and payload length. The integers are 4 bytes each, written
    /// big-endian by reversing BitConverter output. For example, a 5-byte payload gives a 21-byte
    /// frame.
    /// </summary>
    void SendRequest(int calltype, int requestType, int requestId, long sessionId, int reserved, int payloadType,
        MemoryStream stream)
    {
        try
        {
            if (WarpChannel.Channel.client_socket != null && WarpChannel.Channel.client_socket.isConnected)
            {
                BinaryWriter writer = new BinaryWriter(new MemoryStream());
                var payLoadBytes = stream.ToArray();
                writer.Write((byte)calltype);
                writer.Write((byte)requestType);
                // Only the low 32 bits of the long session id are written.
                writer.Write(BitConverter.GetBytes((Int32)sessionId).Reverse().ToArray());
                writer.Write(BitConverter.GetBytes(requestId).Reverse().ToArray());
                writer.Write((byte)reserved);
                writer.Write((byte)payloadType);
                writer.Write(BitConverter.GetBytes(payLoadBytes.Length).Reverse().ToArray());
                writer.Write(payLoadBytes);
                var wBytes = ((MemoryStream)writer.BaseStream).ToArray();
                // The frame is sent only while the channel's client socket reports connected.
                // Write errors are logged and not raised to the caller.
                WarpChannel.Channel.socket_send(wBytes);
            }

            else
            {
                Debug.Log("Socket write failed with error:  " + WarpChannel.Channel.client_socket.isConnected);
            }
        }
        catch (Exception ex)
        {
            UIHelper.Log("Socket write failed with Exception:  " + ex.Message,true);
        }
    }

    /// <summary>
    /// Always sends with request id 0, reserved 0 and MessagePack content. A null stream is
    /// replaced by a one-entry placeholder dictionary, so the payload is never empty.
    /// </summary>
    void SendRequest(int requestTypeCode, MemoryStream stream)
    {
        var requestId = 0;
        var reserved = 0;

        if (stream != null)
        {
            SendRequest((int)WarpMessageTypeCode.REQUEST, requestTypeCode, requestId, WarpConfig.session_id, reserved, (int)WarpContentTypeCode.MESSAGE_PACK, stream);
        }
        else
        {
            var dictionary = new ZenDictionary();
            dictionary.Add("z", string.Empty);
            SendRequest((int)WarpMessageTypeCode.REQUEST, requestTypeCode, requestId, WarpConfig.session_id, reserved, (int)WarpContentTypeCode.MESSAGE_PACK, dictionary.ToStream());
        }
    }

    /// <summary>
    /// A resultCode of 0 or more is logged as a request reply and a negative one as a notification.
    /// </summary>
    void PrintDebug(int type, int resultCode, byte[] payLoadBytes)
    {

        try
        {
            string log = string.Empty;
            if (resultCode >= 0)
            {
                log = string.Format("OnRequest resultCode:{0} type:{1}", resultCode, type);
            }
            else
            {
                log = string.Format("OnNotify type:{0}", type);
            }
            UIHelper.Log("---------------" + log, false);
        }
        catch (Exception ex)
        {
            UIHelper.Log("---------------PrintDebug: " + ex.Message,true);
        }

    }

    /// <summary>
    /// Maps a request or notification name to its running timeout coroutine. Send adds entries and
    /// StopTimeOut removes them.
    /// </summary>
    TimeOutHelper timeOutHelper;

    /// <summary>
    /// Sends a request and can arm a timeout under the request's name. While that timer runs, a
    /// second Send with the same name is refused. With no timeout action, no timer is armed and
    /// duplicates are not blocked.
    /// </summary>
    public void Send(object requestTypeCode, MemoryStream data, Action onTimeOutAction, float timeOutDuration = -1)
    {
        if (timeOutHelper.IsWorking(requestTypeCode.ToString()))
        {
            UIHelper.Log(requestTypeCode.ToString() + " is requesting...", true);
            return;
        }
        if (onTimeOutAction != null)
        {
            // A duration of -1 means recieveTimeOut, so Send(X, data, cb) waits 10 s by default.
            // If nothing cancels it first, the timer clears its own entry and then calls cb.
            var co = CreateTimeOut(timeOutDuration == -1f ? recieveTimeOut : timeOutDuration, () =>
            {
                StopTimeOut(requestTypeCode);
                onTimeOutAction();
            });
            timeOutHelper.Start(requestTypeCode.ToString(), StartCoroutine(co));
        }
        SendRequest((int)requestTypeCode, data);
    }

    /// <summary>
    /// Same as the overload above, but the timer is keyed by the notification that completes the
    /// request. OnNotify's StopTimeOut on that notification then cancels it.
    /// </summary>
    public void Send(object requestTypeCode, object notifyTypeCode, MemoryStream data, Action onTimeOutAction, float timeOutDuration = -1)
    {
        if (timeOutHelper.IsWorking(notifyTypeCode.ToString()))
        {
            UIHelper.Log(notifyTypeCode.ToString() + " is requesting..", true);
            return;
        }
        if (onTimeOutAction != null )
        {
            var co = CreateTimeOut(timeOutDuration == -1f ? recieveTimeOut : timeOutDuration, () =>
            {
                StopTimeOut(notifyTypeCode);
                onTimeOutAction();
            });
            timeOutHelper.Start(notifyTypeCode.ToString(), StartCoroutine(co));
        }
        // The frame carries the request type, while the timer waits under the notification name.
        SendRequest((int)requestTypeCode, data);
    }
    #endregion
}
