/*
 * Defines the integer codes exchanged with the game server: request codes the client sends, notify
 * codes pushed back, result codes in replies, and per-game, minigame and UI option values. Every
 * member has an explicit value because other code casts between these enums and raw ints, as in
 * (int)ResultCode.SUCCESS or (int)ToastType.BLACK, so the numbers must stay as they are. The
 * per-game enums reuse many general numbers, such as END_MATCH at 10, yet the same number can mean
 * different things in different enums, so a code has to be read against the enum that fits its
 * context.
 */
using System;

/// <summary>
/// Values run from 0 to 16 with no gaps, so every int in that range maps to exactly one member.
/// </summary>
public enum AchievementType {
    WIN = 0,
    LOSS = 1,
    DRAW = 2,
    PLAY = 3,
    PUNISH_CARD_2 = 4,
    TAKE_GA = 5,
    WIN_LIENG = 6,
    SAP_LANG = 7,
    UH_KKK = 8,
    SAM_RESPONSIBILITY = 9,
    TAKE_OWNER = 10,
    TO_WHITE = 11,
    PUT_3 = 12,
    WIN_TEN_1A = 13,
    WIN_SAP = 14,
    SAM_LAST_CHI = 15,
    UH_TRON = 16
}

/// <summary>
/// Declaration order is also numeric order, 0 to 4, so comparing two states compares their position
/// in this list.
/// </summary>
public enum CASINOGameState {
    DEAL = 0,
    BET = 1,
    WAIT = 2,
    END = 3,
    CALCULATE = 4
}

/// <summary>
/// Serializers store this enum by its int value, so renumbering XOCDIA or BAUCUA would change what
/// stored data means.
/// </summary>
[Serializable]
public enum CASINOGameType {
    XOCDIA = 0,
    BAUCUA = 1
}

/// <summary>
/// Numbering starts at 1, so default(CHATTYPE) is 0 and matches no named member.
/// </summary>
public enum CHATTYPE {
    CHAT = 1,
    EMOTION = 2
}

/// <summary>
/// NEW is 0, so a CastOutStatus field that was never set reads as NEW.
/// </summary>
public enum CastOutStatus {
    NEW = 0,
    ACCEPT = 1,
    RECEIVE = 2,
    REJECT = 3,
    ERROR = 4
}

public enum ClaimType {
    CONSECUTIVE_LOGIN = 0,
    MESSAGE = 1,
    DAILY = 2,
    ACHIEVEMENT = 3
}

public enum ConfigType {
    RATE_GOLD_KOIN = 0,
    REWARD_CONFIG = 1,
    TRANSFER_GOLD = 2
}

public enum ContenDisplayType {
    TEXT = 0,
    LINK = 1
}

public enum FeedbackType {
    USER_INTERFACE = 0,
    GAME = 1,
    ACCOUNT = 2,
    OTHER = 3
}

/// <summary>
/// Ids are sparse, from 7 to 28. XOCDIA 19 and BAUCUA 20 differ from CASINOGameType's 0 and 1 for
/// the same names, so casting one enum to the other gives the wrong member.
/// </summary>
public enum GameId {
    TLMNDL = 7,
    PHOM = 9,
    BACAY = 11,
    MAUBINH = 13,
    LIENG = 15,
    SAM = 16,
    BACAY_GA = 17,
    SLOT = 18,
    XOCDIA = 19,
    BAUCUA = 20,
    TLMNDL_SOLO = 25,
    PHOM_SOLO = 26,
    SAM_SOLO = 27,
    XENG_HOAQUA = 28
}

/// <summary>
/// Per-game notify enums keep the WarpNotifyTypeCode numbers for the events they share, such as
/// END_MATCH 10, SUBMIT_TURN 11 and NOTIFY_USER_SET_BET 38, so one raw notify code converts to
/// either enum.
/// </summary>
public enum GameNotifyTypesCode_BACAY {
    END_MATCH = 10,
    SUBMIT_TURN = 11,
    NOTIFY_USER_SET_BET = 38
}

public enum GameNotifyTypesCode_BACAY_GA {
    END_MATCH = 10,
    SUBMIT_TURN = 11,
    NOTIFY_USER_SET_BET = 38,
    NOTIFY_ON_CHICKEN_BET = 39
}

/// <summary>
/// Members are not in numeric order (10, 6, 38, 58, 14); only the values matter. ROOM_STATE_CHANGED
/// 14 shares its number with both 14-valued members of WarpNotifyTypeCode.
/// </summary>
public enum GameNotifyTypesCode_BAUCUA {
    END_MATCH = 10,
    START_MATCH = 6,
    NOTIFY_USER_SET_BET = 38,
    NOTIFY_USER_CLEAR_BET = 58,
    ROOM_STATE_CHANGED = 14
}

public enum GameNotifyTypesCode_LIENG {
    END_MATCH = 10,
    SET_TURN = 13,
    USER_RAISE = 40,
    USER_CALL = 41,
    USER_FOLD = 42,
    NOTIFY_ON_CHICKEN_BET = 39,
    CALCULATE_POT = 43
}

public enum GameNotifyTypesCode_MAUBINH {
    END_MATCH = 10,
    USER_SUBMIT_SUITE = 32,
    NOTIFY_CANCEL_SUBMIT_SUITE = 44,
    NOTIFY_COMPARE_CHI = 45
}

public enum GameNotifyTypesCode_PHOM {
    END_MATCH = 10,
    SUBMIT_TURN = 11,
    SET_TURN = 13,
    WHITE_WIN = 22,
    USER_GET_CARD = 29,
    USER_TAKE_CARD = 30,
    ATTACH_CARD_TO_SUITE = 31,
    USER_SUBMIT_SUITE = 32,
    CARDS_CHANGE = 33,
    CANCEL_KEY_TURN = 34,
    SHOW_HAND = 35,
    SET_SUBMIT_SUITE = 36,
    SET_KEY_TURN = 37,
    U_K = 48
}

public enum GameNotifyTypesCode_SAM {
    END_MATCH = 10,
    SUBMIT_TURN = 11,
    PASS_TURN = 12,
    SET_TURN = 13,
    WHITE_WIN = 22,
    REQUEST_TURN = 26,
    CANCEL_TURN = 27,
    RED_ALERT = 28
}

/// <summary>
/// This enum numbers from 1 and puts UNSUBSCRIBE at 4, while TaiXiuNotifyType and MINIGAMETAIXIU
/// put their unsubscribe member at 6, so the enums disagree on that code.
/// </summary>
public enum GameNotifyTypesCode_TAIXIU {
    UPDATE_INFO = 1,
    START_MATCH = 2,
    END_MATCH = 3,
    UNSUBSCRIBE = 4
}

public enum GameNotifyTypesCode_TLMN {
    END_MATCH = 10,
    SUBMIT_TURN = 11,
    PASS_TURN = 12,
    SET_TURN = 13,
    WHITE_WIN = 22
}

/// <summary>
/// Matches GameNotifyTypesCode_TLMN with two more members, DUT_3_BICH 55 and THOI_3_BICH 56, which
/// have the same numbers as the WarpNotifyTypeCode members of those names.
/// </summary>
public enum GameNotifyTypesCode_TLMNDL {
    END_MATCH = 10,
    SUBMIT_TURN = 11,
    PASS_TURN = 12,
    SET_TURN = 13,
    WHITE_WIN = 22,
    DUT_3_BICH = 55,
    THOI_3_BICH = 56
}

public enum GameNotifyTypesCode_XOCDIA {
    END_MATCH = 10,
    START_MATCH = 6,
    NOTIFY_USER_SET_BET = 38,
    NOTIFY_USER_CLEAR_BET = 58,
    ROOM_STATE_CHANGED = 14
}

/// <summary>
/// Per-game request codes sit in the 200 range beside WarpRequestTypeCode's in-room codes such as
/// START_MATCH 202. USER_SET_BET is 214 in each enum that has it.
/// </summary>
public enum GameRequestTypesCode_BACAY {
    SUBMIT_TURN = 204,
    USER_SET_BET = 214
}

public enum GameRequestTypesCode_BACAY_GA {
    SUBMIT_TURN = 204,
    USER_SET_BET = 214
}

public enum GameRequestTypesCode_BAUCUA {
    USER_SET_BET = 214,
    USER_CLEAR_BET = 219
}

/// <summary>
/// NOTIFY_ON_CHICKEN_BET 39 and CALCULATE_POT 43 take the notify numbers from
/// GameNotifyTypesCode_LIENG, not numbers in the 200 range.
/// </summary>
public enum GameRequestTypesCode_LIENG {
    USER_RAISE = 215,
    USER_CALL = 216,
    USER_FOLD = 217,
    NOTIFY_ON_CHICKEN_BET = 39,
    CALCULATE_POT = 43
}

public enum GameRequestTypesCode_MAUBINH {
    SUBMIT_SUITE = 211,
    CANCEL_SUBMIT_SUITE = 218
}

public enum GameRequestTypesCode_PHOM {
    SUBMIT_TURN = 204,
    GET_CARD = 208,
    TAKE_CARD = 209,
    ATTACH_CARD_TO_SUITE = 210,
    SUBMIT_SUITE = 211
}

public enum GameRequestTypesCode_SAM {
    PASS_TURN = 203,
    SUBMIT_TURN = 204,
    REQUEST_TURN = 206,
    CANCEL_TURN = 207
}

/// <summary>
/// Here 221 to 223 name history and top-list queries, while WarpRequestTypeCode uses 221 to 224 for
/// slot-machine actions, so the number alone does not say which action is meant.
/// </summary>
public enum GameRequestTypesCode_SLOT {
    START_MATCH = 202,
    GET_ROOM_USERS = 220,
    GET_JACKPOT_HISTORY = 221,
    GET_USER_HISTORY = 222,
    GET_TOP_USERS = 223
}

public enum GameRequestTypesCode_TLMN {
    PASS_TURN = 203,
    SUBMIT_TURN = 204
}

public enum GameRequestTypesCode_TLMNDL {
    PASS_TURN = 203,
    SUBMIT_TURN = 204
}

public enum GameRequestTypesCode_XOCDIA {
    USER_SET_BET = 214,
    USER_CLEAR_BET = 219
}

/// <summary>
/// The game-specific result codes reuse ResultCode numbers. INVALID_MAX_BET 22 equals
/// XOCDIA_MAX_BET, and in the XOCDIA enum INVALID_CHIP 15 and ROOM_STARTED 12 equal
/// XOCDIA_INVALID_CHIP and BAD_REQUEST_GAME_STARTED.
/// </summary>
public enum GameWarpResponseResultCode_LIENG {
    INVALID_MAX_BET = 22
}

public enum GameWarpResponseResultCode_PHOM {
    TAKE_CARD_FIRST = 20,
    CANNOT_TAKE_CARD = 209
}

public enum GameWarpResponseResultCode_XOCDIA {
    INVALID_CHIP = 15,
    ROOM_STARTED = 12
}

/// <summary>
/// NONE is 0, so a LoginType field left at its default equals NONE.
/// </summary>
public enum LoginType {
    NONE = 0,
    USER_PASS = 1,
    FACEBOOK = 2,
    REGISTER = 3,
    FORGET_PASS = 4,
    QUICK_LOGIN = 5
}

[Serializable]
public enum MAUBINH_State {
    SORTING = 0,
    SORTED = 1,
    COMPARE = 2
}

/// <summary>
/// NONE is the default at 0, and the other kinds run from 1 to 9 in declaration order.
/// </summary>
public enum MAUBINH_TurnKind {
    NONE = 0,
    MT = 1,
    D = 2,
    HD = 3,
    SC = 4,
    S = 5,
    T = 6,
    CL = 7,
    TQ = 8,
    TPS = 9
}

public enum MINIGAME {
    UNSUB = 6,
    SUBSCRIBE_ROOM = 23,
    UNSUBSCRIBE_ROOM = 24,
    START_MATCH = 202,
    GET_JACKPOT_HISTORY = 221,
    GET_USER_HISTORY = 222
}

public enum MINIGAMETAIXIU {
    UPDATE_INFO = 1,
    START_MATCH = 2,
    END_MATCH = 3,
    UNSUB = 6,
    ADD_BET = 214
}

/// <summary>
/// NONE is declared last but holds 0, so it is still the default value of this enum.
/// </summary>
public enum MINIGAME_ID {
    MINI_TAIXIU = 96,
    MINI_SPIN = 97,
    MINI_POKER = 98,
    TREASURE_HUNT = 99,
    NONE = 0
}

public enum MessageType {
    NORMAL = 0,
    CLAIMABLE = 1
}

/// <summary>
/// ALL_MESSAGE is -1, below the 0 to 3 used by the other members, so it never equals any of them.
/// </summary>
public enum SystemMessageType {
    ALL_MESSAGE = -1,
    PROMOTION_MESSAGE = 0,
    ADMIN_MESSAGE = 1,
    RULES_MESSAGE = 2,
    HEADLINE_MESSAGE = 3
}

public enum TaiXiuNotifyType {
    UPDATE_INFO = 1,
    START_MATCH = 2,
    END_MATCH = 3,
    UNSUBSCRIBE = 6,
    PAYBACK = 7
}

public enum TaiXiuRequestType {
    SUBSCRIBE = 23,
    ADD_BET = 214,
    CLEAR_BET = 219,
    GET_USER_HISTORY = 222,
    GET_TOP_USERS = 223
}

/// <summary>
/// Passed as a raw int to UIHelper.Toast; (int)ToastType.BLACK is 0.
/// </summary>
public enum ToastType {
    BLACK = 0,
    RED = 1,
    YELLOW = 2,
    GREEN = 3
}

public enum UpdateMoneyTypeCode {
    CC = 0,
    SMS = 1,
    CARD = 2,
    IAP = 3,
    ADMIN = 4,
    BONUS = 5,
    VIDEO_ADS = 6,
    INVITE_FB = 7,
    TRANSFER_GOLD = 8,
    TRANSFER_GOLD_KOIN = 9,
    MESSAGE_CLAIM = 10,
    NORDETIA_CHARGING = 11,
    BY_GIFT_CODE = 12
}

public enum WarpConnectionState {
    CONNECTED = 0,
    CONNECTING = 1,
    DISCONNECTED = 2,
    DISCONNECTING = 3,
    RECOVERING = 4,
    RECOVERED = 5
}

public enum WarpContentTypeCode {
    FLAT_STRING = 0,
    BINARY = 1,
    JSON = 2,
    MESSAGE_PACK = 3
}

public enum WarpMessageTypeCode {
    REQUEST = 0,
    RESPONSE = 1,
    UPDATE = 2
}

/// <summary>
/// ACTIONS_IN_LOBBY and ROOM_STATE_CHANGED both equal 14, so they compare equal and turning 14 back
/// into a name can give either one. Values skip 57 and 61.
/// </summary>
public enum WarpNotifyTypeCode {
    JOIN_ROOM = 1,
    LEAVE_ROOM = 2,
    ADD_FRIENDS = 3,
    SEND_MESSAGE = 4,
    KICK_USER = 5,
    START_MATCH = 6,
    SET_READY = 7,
    UPDATE_MONEY = 8,
    ROOM_OWNER_CHANGED = 9,
    END_MATCH = 10,
    SUBMIT_TURN = 11,
    PASS_TURN = 12,
    SET_TURN = 13,
    ACTIONS_IN_LOBBY = 14,
    ROOM_STATE_CHANGED = 14,
    SET_UNREADY = 15,
    CHIP_CHANGE = 16,
    PASS_OWNER = 17,
    USER_SUBSCRIBE_ROOM = 18,
    USER_UNSUBSCRIBE_ROOM = 19,
    CHAT_NOTIFICATION = 20,
    INVITE_TO_PLAY = 21,
    WHITE_WIN = 22,
    SUBSCRIBER_TO_PLAYER = 23,
    ROOM_INFO_CHANGE = 24,
    GENERAL_MESSAGE_NOTIFICATION = 25,
    REQUEST_TURN = 26,
    CANCEL_TURN = 27,
    RED_ALERT = 28,
    USER_GET_CARD = 29,
    USER_TAKE_CARD = 30,
    ATTACH_CARD_TO_SUITE = 31,
    USER_SUBMIT_SUITE = 32,
    CARDS_CHANGE = 33,
    CANCEL_KEY_TURN = 34,
    SHOW_HAND = 35,
    SET_SUBMIT_SUITE = 36,
    SET_KEY_TURN = 37,
    XOCDIA_NOTIFY_USER_SET_BET = 38,
    NOTIFY_ON_CHICKEN_BET = 39,
    NOTIFY_USER_RAISE = 40,
    NOTIFY_USER_CALL = 41,
    NOTIFY_USER_FOLD = 42,
    NOTIFY_CALCULATE_POT = 43,
    CANCEL_SUBMIT_SUITE = 44,
    COMPARE_CHI = 45,
    BONUS_INFO = 46,
    NOTIFY_SESSION_EXPIRED = 47,
    U_K = 48,
    NEW_CHAT_NOTIFICATION = 49,
    LEVEL_UP = 50,
    DAILY_MISSION_COMPLETE = 51,
    ACHIEVEMENT_UNLOCK = 52,
    WORLD_CHAT_NOTIFICATION = 53,
    CLAIM_BONUS = 54,
    DUT_3_BICH = 55,
    THOI_3_BICH = 56,
    XOCDIA_NOTIFY_USER_CLEAR_BET = 58,
    TAI_XIU = 59,
    NOTIFY_HEADLINE_MESSAGE = 60,
    NOTIFY_MINI_ROOM_CHANGED = 62
}

/// <summary>
/// General requests use 1 to 104 with gaps at 9, 17 to 19, 31 to 39 and 75. In-room requests start
/// at 200.
/// </summary>
public enum WarpRequestTypeCode {
    AUTH = 1,
    REGISTER = 2,
    FORGOT_PASSWORD = 3,
    SIGNOUT = 4,
    GET_USER_INFO = 5,
    UPDATE_AVATAR = 6,
    CLAIM_REWARD = 7,
    GET_CONFIG = 8,
    JOIN_LOBBY = 10,
    SUBSCRIBE_LOBBY = 11,
    UNSUBSCRIBE_LOBBY = 12,
    LEAVE_LOBBY = 13,
    LIST_LOBBIES = 14,
    GET_LIVE_LOBBY_INFO = 15,
    GET_LOBBY_SUBSCRIBERS = 16,
    CREATE_ROOM = 20,
    GET_ROOM_CONFIG = 21,
    JOIN_ROOM = 22,
    SUBSCRIBE_ROOM = 23,
    UNSUBSCRIBE_ROOM = 24,
    LEAVE_ROOM = 25,
    CHAT = 26,
    GET_ROOMS = 27,
    UPDATE_PEERS = 28,
    GET_ROOM_INFO = 29,
    SEND_KEEP_ALIVE = 30,
    GET_USER_ACHIEVEMENT = 40,
    ADD_FRIENDS = 41,
    GET_FRIENDS = 42,
    SEND_MESSAGE = 43,
    GET_MESSAGES = 44,
    UPDATE_MESSAGE = 45,
    CHANGE_PASS = 46,
    UPDATE_INFO = 47,
    CHANGE_OWNER = 48,
    READ_MESSAGE = 49,
    DELETE_MESSAGES = 50,
    INVITE_TO_PLAY = 51,
    UPDATE_ROOM_INFO = 52,
    GET_SYSTEM_MESSAGE = 53,
    GET_SMS_CONFIG = 54,
    CARD_TOPUP = 55,
    GET_KOIN_EXCHANGE = 56,
    VERSION_CONFIGURE = 57,
    BUY_COIN = 58,
    SELL_COIN = 59,
    CURRENT_COIN = 60,
    TOP_USERS = 61,
    TOP_LEVEL_BY_GAME = 62,
    CHECK_SPEED = 63,
    EMOTION = 64,
    GET_USER_STAT = 65,
    GET_DAILY_MISSION = 66,
    GET_DAILY_BONUS = 67,
    GET_ACHIEVEMENT_BONUS = 68,
    GET_USER_MESSAGE_COUNT = 69,
    CURRENT_DAILY_LOGIN = 70,
    PROMOTION_CONFIGURE = 71,
    FEEDBACK = 72,
    GLOBAL_CHAT = 73,
    SCRATCH_LOTTERY = 74,
    LINK_FB = 76,
    LINK_ACC = 77,
    VIP_SETTING = 78,
    EXCHANGE_REWARD = 79,
    IAP_TOPUP = 80,
    INVITE_FB = 81,
    FREE_CHIP_CFG = 82,
    DELETE_FRIEND = 83,
    GET_TOP_ALLLEVEL = 84,
    CHAT_LOBBY = 85,
    GOLD_TO_KOIN = 86,
    CASHOUT = 87,
    UPDATE_MOBILE = 88,
    TOP_GOLD = 89,
    PAYMENT_HISTORY = 90,
    CASHOUT_HISTORY = 91,
    REWARD_LIST = 92,
    LIST_GAMES = 93,
    SUBSCRIBE_GAME = 94,
    UNSUBSCRIBE_GAME = 95,
    TAI_XIU = 96,
    MINIGAME_AI = 97,
    MINIGAME_CAROSCORE = 98,
    LOTTERY = 99,
    FOOTBALL = 100,
    TRANSFER_GOLD = 101,
    MINIGAME_BACAY = 102,
    GIFT_CODE = 103,
    GET_CARD_PROVIDER_CONFIG = 104,
    KICK_USER = 200,
    SET_READY = 201,
    START_MATCH = 202,
    SET_UNREADY = 205,
    GET_PLAYERS_IN_ROOM = 220,
    START_SLOT_MACHINE = 221,
    RESULT_DOUBLE_WINNING = 222,
    START_DOUBLE_WINNING = 223,
    RESULT_SLOT_MACHINE = 224
}

/// <summary>
/// No member has the value 2, so FAIL 1 is followed directly by USER_IS_BLOCK 3.
/// </summary>
public enum MessageID {
    SUCCESS = 0,
    FAIL = 1,
    USER_IS_BLOCK = 3,
    USER_IS_EXIST = 4,
    PASSWORD_LENGTH_ERROR = 5,
    PASSWORD_SAME_USERNAME = 6,
    OVERLIMIT_USER_CREATE_IN_DEVICE = 7,
    USER_NAME_ERROR = 8,
    ACCOUNT_NOT_EXIST = 9,
    MOBILE_NOT_EXIST = 10,
    MOBILE_NOT_MATCH = 11,
    PASSWORD_NOT_MATCH = 12,
    NEW_PASSWORD_AND_OLD_MATCH = 13
}

/// <summary>
/// The screens check reply codes against (int)ResultCode.SUCCESS, so 0 is the only code treated as
/// success. NOT_ENOUGH_MONEY 17 equals WarpResponseResultCode.NOT_ENOUGH_FUND.
/// </summary>
public enum ResultCode {
    SUCCESS = 0,
    BAD_REQUEST = 1,
    BAD_REQUEST_GAME_STARTED = 12,
    XOCDIA_INVALID_CHIP = 15,
    XOCDIA_MIN_BET = 16,
    NOT_ENOUGH_MONEY = 17,
    XOCDIA_MAX_BET = 22
}

public enum WarpResponseResultCode {
    SUCCESS = 0,
    NOT_ENOUGH_FUND = 17
}

/// <summary>
/// Several values match request codes: CARDS 204 matches SUBMIT_TURN, CHIP 214 matches
/// USER_SET_BET, and GET_PLAYERS 220 matches GET_PLAYERS_IN_ROOM.
/// </summary>
public enum GAME_MESSAGETYPE {
    USER_READY = 202,
    PASS_TURN = 203,
    CARDS = 204,
    ROOM_MASTER = 205,
    PHOM_NOT_VALID_SEQUENCE = 208,
    PHOM_NOT_VALID_SUITE = 209,
    PHOM_NOT_SAME_COLOR = 210,
    PHOM_INVALID_SUITE = 211,
    PHOM_NOT_ENOUGH_CARD = 213,
    CHIP = 214,
    GET_PLAYERS = 220
}

/// <summary>
/// Values match MINIGAME's SUBSCRIBE_ROOM, UNSUBSCRIBE_ROOM, START_MATCH, GET_JACKPOT_HISTORY and
/// GET_USER_HISTORY one for one.
/// </summary>
public enum ZoneCommand {
    FE_MINI_GAME_DETAIL_RESPONSE = 23,
    FE_MINI_GAME_DETAIL_QUIT_RESPONSE = 24,
    FE_MINI_GAME_START_GAME_RESPONSE = 202,
    FE_MINI_GAME_HU_GLOBAL_RESPONSE = 221,
    FE_MINI_GAME_USER_HISTORY_RESPONSE = 222
}

public enum SystemMsgType {
    ANNOUNCEMENT = 0,
    EVENT = 1,
    GIFT_CODE = 2
}
