/*
 * Wraps every general outgoing request. Each public method hands its argument to one of two
 * private Send overloads: one passes a ready stream, the other first serializes a request object
 * with ZenMessagePack. Both then call TemplateWarpClient._wc.Send with the matching
 * WarpRequestTypeCode, and requests without a body send a null stream. Login is the only path that
 * keeps state: login stores the credentials and type, and onLogin builds the AUTH dictionary from
 * them. onLogin runs at once if the channel is connected, or later when it is called after
 * connecting. signOut clears the stored login, so a later onLogin sends nothing.
 */
using System.IO;

/// <summary>
/// One method per general request: each builds its payload and sends it with its request code. Login
/// opens the connection first and is sent once it is connected.
/// </summary>
public static class TemplateWarpRequestBuilder
{
    /// <summary>
    /// Kept so onLogin can resend the same credentials; null means there is nothing to send.
    /// </summary>
    private static loginRequest lastLogin;

    /// <summary>
    /// Login type paired with lastLogin and sent as loginType.
    /// </summary>
    private static int lastLoginType;

    /// <summary>
    /// Null data sends a request with no body; the third argument is null in every call from this
    /// class.
    /// </summary>
    private static void Send(WarpRequestTypeCode code, MemoryStream data)
    {
        TemplateWarpClient._wc.Send(code, data, null);
    }

    /// <summary>
    /// Serializes the request object and forwards the resulting stream to the overload above.
    /// </summary>
    private static void Send<T>(WarpRequestTypeCode code, T request)
    {
        Send(code, ZenMessagePack.SerializeObject(request));
    }

    public static void login(loginRequest p, int loginType)
    {
        // Stored before any sending, so a connection that finishes later can still use them.
        lastLogin = p;
        lastLoginType = loginType;
        if (WarpChannel.Channel.isConnected)
        {
            // When already connected, AUTH goes out at once as a fresh login with isReconnect
            // false.
            onLogin(false);
        }
        else
        {
            // Nothing is sent from this branch; the client is set to CONNECTING and the stored
            // login waits for onLogin.
            TemplateWarpClient._wc.timeToConnecting = 0f;
            TemplateWarpClient._wc.connectionState = (int)WarpConnectionState.CONNECTING;
        }
    }

    /// <summary>
    /// Sends the last login again, as a reconnect after a recovery or once the connection is open.
    /// </summary>
    public static void onLogin(bool isReconnect)
    {
        if (lastLogin == null)
        {
            // Returns without sending if no login was stored or signOut has cleared it.
            return;
        }
        ZenDictionary data = new ZenDictionary();
        // Null credential fields become empty strings, so every key is always present; for
        // example, a login with only fbId and fbToken set still sends an empty username and
        // password.
        data.Add("username", lastLogin.username ?? string.Empty);
        data.Add("password", lastLogin.password ?? string.Empty);
        data.Add("fbId", lastLogin.fbId ?? string.Empty);
        data.Add("fbToken", lastLogin.fbToken ?? string.Empty);
        data.Add("loginType", lastLoginType);
        // This is true only when a caller passes true; login always passes false.
        data.Add("isReconnect", isReconnect);
        // Device and client details come from Global._G at send time, not from the stored request.
        data.Add("deviceId", Global._G.deviceId);
        data.Add("model", Global._G.model);
        data.Add("platform", Global._G.platform);
        data.Add("clientVersion", Global._G.clientVersion);
        data.Add("providerCode", Global._G.providerCode);
        data.Add("refCode", Global._G.refCode);
        // ToStream produces the body directly; it does not go through
        // ZenMessagePack.SerializeObject like the typed requests do.
        Send(WarpRequestTypeCode.AUTH, data.ToStream());
    }

    public static void sendKeepAlive()
    {
        // The typed null selects the stream overload, so no body is serialized.
        Send(WarpRequestTypeCode.SEND_KEEP_ALIVE, (MemoryStream)null);
    }

    public static void signOut()
    {
        // Cleared before sending, so a later onLogin, such as a reconnect, does not log back in.
        lastLogin = null;
        Send(WarpRequestTypeCode.SIGNOUT, (MemoryStream)null);
    }

    public static void getUserInfo(userRequest p)
    {
        // userRequest is also used by changeOwner and getUserStat; only the request code selects
        // the action.
        Send(WarpRequestTypeCode.GET_USER_INFO, p);
    }

    public static void updateAvatar(avaRequest p)
    {
        Send(WarpRequestTypeCode.UPDATE_AVATAR, p);
    }

    public static void claimReward(claimRequest p)
    {
        Send(WarpRequestTypeCode.CLAIM_REWARD, p);
    }

    public static void getConfig(configRequest p)
    {
        Send(WarpRequestTypeCode.GET_CONFIG, p);
    }

    public static void joinLobby(lobbyRequest p)
    {
        Send(WarpRequestTypeCode.JOIN_LOBBY, p);
    }

    public static void subscribeLobby(lobbyRequest p)
    {
        Send(WarpRequestTypeCode.SUBSCRIBE_LOBBY, p);
    }

    public static void unsubscribeLobby(lobbyRequest p)
    {
        Send(WarpRequestTypeCode.UNSUBSCRIBE_LOBBY, p);
    }

    public static void leaveLobby(lobbyRequest p)
    {
        Send(WarpRequestTypeCode.LEAVE_LOBBY, p);
    }

    public static void listLobbies(gameRequest p)
    {
        Send(WarpRequestTypeCode.LIST_LOBBIES, p);
    }

    public static void joinRoom(joinRoomRequest p)
    {
        Send(WarpRequestTypeCode.JOIN_ROOM, p);
    }

    public static void getRooms(lobbyRequest p)
    {
        Send(WarpRequestTypeCode.GET_ROOMS, p);
    }

    public static void getUserAchievement()
    {
        Send(WarpRequestTypeCode.GET_USER_ACHIEVEMENT, (MemoryStream)null);
    }

    public static void addFriends(friendRequest p)
    {
        Send(WarpRequestTypeCode.ADD_FRIENDS, p);
    }

    public static void getFriends()
    {
        Send(WarpRequestTypeCode.GET_FRIENDS, (MemoryStream)null);
    }

    public static void deleteFriend(friendRequest p)
    {
        Send(WarpRequestTypeCode.DELETE_FRIEND, p);
    }

    public static void sendMessage(sendMessageRequest p)
    {
        Send(WarpRequestTypeCode.SEND_MESSAGE, p);
    }

    public static void getMessages(getMessageRequest p)
    {
        Send(WarpRequestTypeCode.GET_MESSAGES, p);
    }

    public static void readMessage(messageRequest p)
    {
        Send(WarpRequestTypeCode.READ_MESSAGE, p);
    }

    public static void deleteMessages(deleteMessRequest p)
    {
        Send(WarpRequestTypeCode.DELETE_MESSAGES, p);
    }

    public static void changePassword(changepassRequest p)
    {
        Send(WarpRequestTypeCode.CHANGE_PASS, p);
    }

    public static void updateUserInfo(updateinfoRequest p)
    {
        Send(WarpRequestTypeCode.UPDATE_INFO, p);
    }

    public static void changeOwner(userRequest p)
    {
        Send(WarpRequestTypeCode.CHANGE_OWNER, p);
    }

    public static void getSystemMessage(configRequest p)
    {
        Send(WarpRequestTypeCode.GET_SYSTEM_MESSAGE, p);
    }

    public static void cardTopup(topupRequest p)
    {
        Send(WarpRequestTypeCode.CARD_TOPUP, p);
    }

    public static void getKoinExchange()
    {
        Send(WarpRequestTypeCode.GET_KOIN_EXCHANGE, (MemoryStream)null);
    }

    public static void getTopLevel()
    {
        Send(WarpRequestTypeCode.GET_TOP_ALLLEVEL, (MemoryStream)null);
    }

    public static void getTopLevelByGame(getTopRequest p)
    {
        Send(WarpRequestTypeCode.TOP_LEVEL_BY_GAME, p);
    }

    public static void getTopGold(idRequest p)
    {
        Send(WarpRequestTypeCode.TOP_GOLD, p);
    }

    public static void getUserStat(userRequest p)
    {
        Send(WarpRequestTypeCode.GET_USER_STAT, p);
    }

    public static void getDailyMission()
    {
        Send(WarpRequestTypeCode.GET_DAILY_MISSION, (MemoryStream)null);
    }

    public static void claimDailyQuestBonus(idRequest p)
    {
        Send(WarpRequestTypeCode.GET_DAILY_BONUS, p);
    }

    public static void claimAchievementBonus(idRequest p)
    {
        Send(WarpRequestTypeCode.GET_ACHIEVEMENT_BONUS, p);
    }

    public static void getUserMessageCount()
    {
        Send(WarpRequestTypeCode.GET_USER_MESSAGE_COUNT, (MemoryStream)null);
    }

    public static void getCurrentDailyLogin()
    {
        Send(WarpRequestTypeCode.CURRENT_DAILY_LOGIN, (MemoryStream)null);
    }

    public static void getPromotionConfigure()
    {
        Send(WarpRequestTypeCode.PROMOTION_CONFIGURE, (MemoryStream)null);
    }

    public static void feedback(feedbackRequest p)
    {
        Send(WarpRequestTypeCode.FEEDBACK, p);
    }

    public static void convertGoldToCoin(transferRequest p)
    {
        // Uses the same transferRequest type as transferGold; only the request code differs.
        Send(WarpRequestTypeCode.GOLD_TO_KOIN, p);
    }

    public static void cashOut(idRequest p)
    {
        Send(WarpRequestTypeCode.CASHOUT, p);
    }

    public static void getCashoutHistory()
    {
        Send(WarpRequestTypeCode.CASHOUT_HISTORY, (MemoryStream)null);
    }

    public static void getRewardList()
    {
        Send(WarpRequestTypeCode.REWARD_LIST, (MemoryStream)null);
    }

    public static void transferGold(transferRequest p)
    {
        Send(WarpRequestTypeCode.TRANSFER_GOLD, p);
    }

    public static void enterGiftCode(giftCodeRequest p)
    {
        Send(WarpRequestTypeCode.GIFT_CODE, p);
    }

    public static void getListGame()
    {
        Send(WarpRequestTypeCode.LIST_GAMES, (MemoryStream)null);
    }

    public static void getSubGame(gameRequest p)
    {
        // Sends SUBSCRIBE_GAME; getUnsubGame below sends UNSUBSCRIBE_GAME with the same
        // gameRequest type.
        Send(WarpRequestTypeCode.SUBSCRIBE_GAME, p);
    }

    public static void getUnsubGame(gameRequest p)
    {
        Send(WarpRequestTypeCode.UNSUBSCRIBE_GAME, p);
    }

    public static void taiXiuRequest(taixiuRequest p)
    {
        // Every tai xiu call from this class uses the single TAI_XIU code with a taixiuRequest
        // body.
        Send(WarpRequestTypeCode.TAI_XIU, p);
    }
}
