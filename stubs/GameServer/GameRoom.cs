// Part of the game server stand-in: a room of a lobby at one bet and chip type, and the requests every
// room answers (join, leave, room info, room chat, in-room actions). A game's room is a subclass registered in
// roomKinds under its lobby's name; a lobby with none gets a plain room that only seats its players.
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
    public class GameRoom
    {
        public readonly Server server;
        public readonly int id;
        public readonly int lobbyId;
        public readonly string lobbyName;
        public readonly int bet;
        public readonly int chipType;
        public readonly List<Session> players = new List<Session>();
        public Session owner;
        public bool started;

        public GameRoom(Server server, int lobbyId, string lobbyName, int bet, int chipType)
        {
            this.server = server;
            this.lobbyId = lobbyId;
            this.lobbyName = lobbyName;
            this.bet = bet;
            this.chipType = chipType;
            id = server.NextRoomId();
        }

        public virtual int Capacity { get { return 4; } }

        /// <summary>
        /// Whether a player joining at this bet and chip type may be seated here.
        /// </summary>
        public virtual bool Open { get { return players.Count < Capacity; } }

        /// <summary>
        /// The balance the room plays with: chip type 0 is koin, any other gold.
        /// </summary>
        public long Balance(Account a) { return Balance(a, chipType); }

        public static long Balance(Account a, int chipType) { return chipType == 0 ? a.user.koin : a.user.gold; }

        /// <summary>
        /// Adds the amount (negative to take) to the balance the room plays with.
        /// </summary>
        public void Pay(Account a, long amount)
        {
            if (chipType == 0) a.user.koin += amount;
            else a.user.gold += amount;
        }

        public virtual RoomInfo Info()
        {
            return new RoomInfo { id = id, bet = bet, chipType = chipType, started = started };
        }

        /// <summary>
        /// A player as the others at the table see them.
        /// </summary>
        public virtual UserData Player(Session s)
        {
            UserData u = Server.Read<UserData>(Server.Json(s.account.user));
            u.owner = s == owner;
            u.isPlayer = true;
            u.seatOrder = players.IndexOf(s);
            return u;
        }

        public Room Describe()
        {
            return new Room { room = Info(), users = players.Select(Player).ToList() };
        }

        public virtual void Join(Session s)
        {
            players.Add(s);
            s.room = this;
            if (owner == null) owner = s;
            Broadcast((int)WarpNotifyTypeCode.JOIN_ROOM, Describe(), s);
        }

        public virtual void Leave(Session s)
        {
            players.Remove(s);
            s.room = null;
            Broadcast((int)WarpNotifyTypeCode.LEAVE_ROOM, new TurnData { userId = s.account.user.id });
            if (owner == s) owner = players.FirstOrDefault();
            if (players.Count == 0) server.rooms.Remove(this);
        }

        public void PassOwner(Session to)
        {
            owner = to;
            Broadcast((int)WarpNotifyTypeCode.PASS_OWNER, new TurnData { userId = to.account.user.id });
        }

        /// <summary>
        /// An in-room action (UPDATE_PEERS with its code in "type"); a room that doesn't know it refuses it.
        /// </summary>
        public virtual void Action(Request r, int type)
        {
            r.Reply((int)ResultCode.BAD_REQUEST, new BadData { type = type, desc = "unknown action" });
        }

        public virtual void RoomInfo(Request r)
        {
            r.Reply(0, Describe());
        }

        /// <summary>
        /// Called on every tick of the server's clock.
        /// </summary>
        public virtual void Tick(double now)
        {
        }

        public void Broadcast(int code, object payload, Session except = null)
        {
            foreach (Session p in players.ToList())
                if (p != except) p.Notify(code, payload);
        }
    }

    public delegate GameRoom RoomMaker(Server server, int lobbyId, string lobbyName, int bet, int chipType);

    public sealed partial class Server
    {
        public readonly List<GameRoom> rooms = new List<GameRoom>();

        /// <summary>
        /// The room class of each lobby, by lobby name; games register theirs in their Init method.
        /// </summary>
        public readonly Dictionary<string, RoomMaker> roomKinds = new Dictionary<string, RoomMaker>();
        int nextRoomId = 1;

        public int NextRoomId() { return nextRoomId++; }

        void InitRooms()
        {
            SessionClosed += s => { if (s.room != null) s.room.Leave(s); };
            OnTick(now => { foreach (GameRoom room in rooms.ToList()) room.Tick(now); });
        }

        [Handles(WarpRequestTypeCode.JOIN_ROOM)]
        void JoinRoom(Request r)
        {
            Session s = r.session;
            int bet = r.Int("bet");
            int chipType = r.Int("type");
            if (GameRoom.Balance(s.account, chipType) < bet)
            {
                r.Reply((int)WarpResponseResultCode.NOT_ENOUGH_FUND);
                return;
            }
            if (s.room != null) s.room.Leave(s);
            GameRoom room = rooms.FirstOrDefault(x => x.lobbyId == s.lobbyId && x.bet == bet && x.chipType == chipType && x.Open);
            if (room == null)
            {
                RoomMaker make;
                room = roomKinds.TryGetValue(s.lobbyName, out make) ? make(this, s.lobbyId, s.lobbyName, bet, chipType) : new GameRoom(this, s.lobbyId, s.lobbyName, bet, chipType);
                rooms.Add(room);
            }
            room.Join(s);
            r.Reply(0, room.Describe());
        }

        [Handles(WarpRequestTypeCode.LEAVE_ROOM)]
        void LeaveRoom(Request r)
        {
            if (r.session.room != null) r.session.room.Leave(r.session);
            r.Reply(0);
        }

        [Handles(WarpRequestTypeCode.GET_ROOM_INFO)]
        void RoomInfo(Request r)
        {
            if (r.session.room == null) r.Reply((int)ResultCode.BAD_REQUEST);
            else r.session.room.RoomInfo(r);
        }

        [Handles(WarpRequestTypeCode.CHAT)]
        void RoomChat(Request r)
        {
            Session s = r.session;
            if (s.room != null) s.room.Broadcast((int)WarpNotifyTypeCode.CHAT_NOTIFICATION, new RootChatData { userId = s.account.user.id, userName = s.account.user.displayName, message = r.Str("message") });
            r.Reply(s.room == null ? (int)ResultCode.BAD_REQUEST : 0);
        }

        [Handles(WarpRequestTypeCode.UPDATE_PEERS)]
        void InRoom(Request r)
        {
            if (r.session.room == null) r.Reply((int)ResultCode.BAD_REQUEST, new BadData { type = r.Int("type"), desc = "not in a room" });
            else r.session.room.Action(r, r.Int("type"));
        }
    }
}
