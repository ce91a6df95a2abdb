// Part of the game server stand-in: the lobby screen's requests (games, lobbies and their bets, slot
// rooms, top players, promotion configuration, system messages, message counts, world chat, feedback)
// and its pushes: slot jackpots (ACTIONS_IN_LOBBY), headlines and balance changes (UPDATE_MONEY).
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
    public sealed partial class Server
    {
        public readonly List<RoomSlot> slotRooms = new List<RoomSlot>();
        public readonly List<feedbackRequest> feedbacks = new List<feedbackRequest>();
        readonly Dictionary<int, UserMessageCount> messageCounts = new Dictionary<int, UserMessageCount>();
        readonly Dictionary<Session, int> lobbySubscribers = new Dictionary<Session, int>();

        void InitLobby()
        {
            foreach (JsonNode room in data["slotRooms"]["rooms"].AsArray()) slotRooms.Add(Read<RoomSlot>(room));
            SessionClosed += s => lobbySubscribers.Remove(s);
            double due = 0;
            OnTick(t =>
            {
                int every = Int(data["slotRooms"], "growEvery");
                if (every <= 0 || t < due) return;
                if (due > 0) foreach (RoomSlot room in slotRooms) SetJackpot(room.id, room.funds + (long)data["slotRooms"]["growBy"]);
                due = t + every;
            });
            Route("/admin/credit", (form, request) =>
            {
                Account a = FindAccount(x => x.user.userName == Field(form, "userName"));
                UpdateMoneyTypeCode type = (UpdateMoneyTypeCode)int.Parse(Field(form, "type"));
                UpdateMoneyTypeCode[] paid = { UpdateMoneyTypeCode.CC, UpdateMoneyTypeCode.SMS, UpdateMoneyTypeCode.CARD, UpdateMoneyTypeCode.IAP, UpdateMoneyTypeCode.NORDETIA_CHARGING };
                if (a == null || paid.Contains(type)) return null;
                Credit(a, int.Parse(Field(form, "chipType")), long.Parse(Field(form, "change")), (int)type);
                return new JsonObject { ["status"] = 0 };
            });
            Route("/admin/headline", (form, request) =>
            {
                PushHeadline(new SystemMessage { title = Field(form, "title"), content = Field(form, "content") });
                return new JsonObject { ["status"] = 0 };
            });
        }

        /// <summary>
        /// Changes a balance (chip type 0 koin, else gold) and tells the account's client with UPDATE_MONEY;
        /// type is an UpdateMoneyTypeCode, which picks the client's popup text.
        /// </summary>
        public void Credit(Account a, int chipType, long change, int type)
        {
            if (chipType == 0) a.user.koin += change;
            else a.user.gold += change;
            Session s = SessionOf(a.user.id);
            if (s != null) s.Notify(WarpNotifyTypeCode.UPDATE_MONEY, new UpdatedMoneyData { type = type, chipType = chipType, change = change, total = GameRoom.Balance(a, chipType) });
        }

        /// <summary>
        /// Sets a slot room's jackpot and pushes it to the players looking at the SLOT lobby's rooms and to
        /// those playing in that slot room.
        /// </summary>
        public void SetJackpot(int roomId, long funds)
        {
            RoomSlot room = slotRooms.First(x => x.id == roomId);
            room.funds = funds;
            foreach (KeyValuePair<Session, int> sub in lobbySubscribers.ToList())
                if (sub.Key.room == null && (string)LobbyData(sub.Value)["name"] == "SLOT")
                    sub.Key.Notify(WarpNotifyTypeCode.ACTIONS_IN_LOBBY, new SlotJacpot { roomId = roomId, jackpot = (int)funds });
            foreach (GameRoom playing in rooms.Where(x => x is SlotRoom && ((SlotRoom)x).slot == room))
                playing.Broadcast((int)WarpNotifyTypeCode.ACTIONS_IN_LOBBY, new SlotJacpot { roomId = roomId, jackpot = (int)funds });
        }

        /// <summary>
        /// A headline every client scrolls before its own list.
        /// </summary>
        public void PushHeadline(SystemMessage message)
        {
            foreach (Session s in sessions.Values) s.Notify(WarpNotifyTypeCode.NOTIFY_HEADLINE_MESSAGE, message);
        }

        /// <summary>
        /// The badge counts of an account, seeded from data; features that make messages, achievements,
        /// tasks or login rewards claimable change them.
        /// </summary>
        public UserMessageCount MessageCount(Account a)
        {
            UserMessageCount count;
            if (messageCounts.TryGetValue(a.user.id, out count)) return count;
            JsonNode seed = data["messageCounts"][a.user.userName];
            return messageCounts[a.user.id] = seed == null ? new UserMessageCount() : Read<UserMessageCount>(seed);
        }

        JsonNode LobbyData(int id)
        {
            return data["lobbies"].AsArray().FirstOrDefault(l => (int)l["id"] == id);
        }

        static List<int> Bets(JsonNode lobby, string chip, long balance)
        {
            return lobby[chip].AsArray().Select(b => (int)b).Where(b => b <= balance).ToList();
        }

        [Handles(WarpRequestTypeCode.LIST_GAMES)]
        void ListGames(Request r)
        {
            r.Reply(0, new RootGame { games = data["games"].AsArray().Select(g => Read<Game>(g)).ToList() });
        }

        [Handles(WarpRequestTypeCode.LIST_LOBBIES)]
        void ListLobbies(Request r)
        {
            int gameId = r.Int("gameId", -1);
            r.Reply(0, new RootLobby { lobbies = data["lobbies"].AsArray().Where(l => gameId == -1 || (int)l["gameId"] == gameId).Select(l => Read<Lobby>(l)).ToList() });
        }

        [Handles(WarpRequestTypeCode.SUBSCRIBE_GAME)]
        [Handles(WarpRequestTypeCode.UNSUBSCRIBE_GAME)]
        void SubscribeGame(Request r)
        {
            r.Reply(data["games"].AsArray().Any(g => (int)g["id"] == r.Int("gameId")) ? 0 : (int)ResultCode.BAD_REQUEST);
        }

        [Handles(WarpRequestTypeCode.JOIN_LOBBY)]
        void JoinLobby(Request r)
        {
            JsonNode lobby = LobbyData(r.Int("lobbyId"));
            if (lobby == null)
            {
                r.Reply((int)ResultCode.BAD_REQUEST);
                return;
            }
            UserData u = r.session.account.user;
            if (!lobby["gold"].AsArray().Any(b => (int)b <= u.gold) && !lobby["koin"].AsArray().Any(b => (int)b <= u.koin))
            {
                r.Reply((int)WarpResponseResultCode.NOT_ENOUGH_FUND);
                return;
            }
            r.session.lobbyId = (int)lobby["id"];
            r.session.lobbyName = (string)lobby["name"];
            r.Reply(0);
        }

        [Handles(WarpRequestTypeCode.SUBSCRIBE_LOBBY)]
        void SubscribeLobby(Request r)
        {
            JsonNode lobby = LobbyData(r.Int("lobbyId"));
            if (lobby == null)
            {
                r.Reply((int)ResultCode.BAD_REQUEST);
                return;
            }
            lobbySubscribers[r.session] = (int)lobby["id"];
            UserData u = r.session.account.user;
            r.Reply(0, new RootRoom
            {
                listBet = new ListBet { gold = Bets(lobby, "gold", long.MaxValue), koin = Bets(lobby, "koin", long.MaxValue) },
                listBetAvailable = new ListBet { gold = Bets(lobby, "gold", u.gold), koin = Bets(lobby, "koin", u.koin) }
            });
        }

        [Handles(WarpRequestTypeCode.UNSUBSCRIBE_LOBBY)]
        void UnsubscribeLobby(Request r)
        {
            lobbySubscribers.Remove(r.session);
            r.Reply(0);
        }

        [Handles(WarpRequestTypeCode.LEAVE_LOBBY)]
        void LeaveLobby(Request r)
        {
            r.session.lobbyId = 0;
            r.session.lobbyName = string.Empty;
            r.Reply(0);
        }

        [Handles(WarpRequestTypeCode.GET_ROOMS)]
        void SlotRooms(Request r)
        {
            r.Reply(0, new RootRoomSlot { rooms = slotRooms });
        }

        [Handles(WarpRequestTypeCode.PROMOTION_CONFIGURE)]
        void PromotionConfigure(Request r)
        {
            if (data["dailyLogin"] == null) r.Reply((int)ResultCode.BAD_REQUEST);
            else r.Reply(0, new PromotionConfig { data = Read<DailyLogin>(data["dailyLogin"]) });
        }

        [Handles(WarpRequestTypeCode.GET_SYSTEM_MESSAGE)]
        void SystemMessages(Request r)
        {
            int type = r.Int("type", -1);
            r.Reply(0, new RootSystemMessage { messages = data["systemMessages"].AsArray().Where(m => type == -1 || (int)m["type"] == type).Select(m => Read<SystemMessage>(m)).ToList() });
        }

        [Handles(WarpRequestTypeCode.GET_USER_MESSAGE_COUNT)]
        void GetMessageCount(Request r)
        {
            r.Reply(0, MessageCount(r.session.account));
        }

        [Handles(WarpRequestTypeCode.GLOBAL_CHAT)]
        void GlobalChat(Request r)
        {
            RootWorldChat chat = new RootWorldChat { user = r.session.account.user, message = r.Str("message") };
            foreach (Session s in sessions.Values) s.Notify(WarpNotifyTypeCode.WORLD_CHAT_NOTIFICATION, chat);
            r.Reply(0);
        }

        [Handles(WarpRequestTypeCode.FEEDBACK)]
        void Feedback(Request r)
        {
            feedbacks.Add(Read<feedbackRequest>(r.data));
            r.Reply(0);
        }
    }
}
