// Part of the game server stand-in: the card tables. CardRoom holds what every card game shares: seats
// (the lowest free one, kept while seated) and owner, ready, the owner's start, the deal from a shuffled
// deck (each player's hand in START_MATCH), turns in seat order with a time limit (SET_TURN), plays of
// cards from the hand (SUBMIT_TURN) and passes (PASS_TURN) with fresh rounds, a white win, the end and its
// settlement (END_MATCH, CHIP_CHANGE), leaving during a match (the leaver pays, the others hear KICK_USER),
// the owner's change of owner and GET_ROOM_INFO with the player's hand. Tien Len and Sam (TienLen.cs) are
// its subclasses, and Phom and Mau Binh (Phom.cs, MauBinh.cs); they override Deal, Begin, Action, Loss and Ending.
// A card is { card: rank 1 (ace) .. 13 (king), face: suit 1 spades, 2 clubs, 3 diamonds, 4 hearts }.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
    public class CardRoom : GameRoom
    {
        public readonly Dictionary<Session, int> seats = new Dictionary<Session, int>();
        public readonly HashSet<Session> ready = new HashSet<Session>();
        public readonly Dictionary<Session, List<CardData>> hands = new Dictionary<Session, List<CardData>>();
        public readonly HashSet<Session> passed = new HashSet<Session>();
        public Session turn, lastPlayer;
        public List<CardData> board, pile;
        public double turnEnds;
        public long forfeits;

        /// <summary>
        /// The next deal's deck in dealing order, when set (a table set up by hand); else a shuffled one.
        /// </summary>
        public List<CardData> stacked;

        public CardRoom(Server server, int lobbyId, string lobbyName, int bet, int chipType) : base(server, lobbyId, lobbyName, bet, chipType)
        {
        }

        public override int Capacity { get { return lobbyName.EndsWith("_SOLO") ? 2 : 4; } }

        public override bool Open { get { return base.Open && !started; } }

        public virtual int HandSize { get { return 13; } }

        public int TurnSeconds { get { return Server.Int(server.data["cardRooms"], "turnSeconds", 30); } }

        public List<Session> InMatch { get { return players.Where(hands.ContainsKey).OrderBy(p => seats[p]).ToList(); } }

        public static int Id(Session s) { return s.account.user.id; }

        public static bool Same(CardData a, CardData b) { return a.card == b.card && a.face == b.face; }

        /// <summary>
        /// A card's rank from 3 (0) up to A (11) then 2 (12).
        /// </summary>
        public static int Rank(CardData c) { return (c.card + 10) % 13; }

        public static List<CardData> NewDeck()
        {
            return Enumerable.Range(0, 52).Select(v => new CardData(v / 4 + 1, v % 4 + 1)).ToList();
        }

        protected static void Refuse(Request r, int type, string desc)
        {
            r.Reply((int)ResultCode.BAD_REQUEST, new BadData { type = type, desc = desc });
        }

        public override UserData Player(Session s)
        {
            UserData u = base.Player(s);
            u.seatOrder = seats[s];
            u.isReady = ready.Contains(s);
            u.remainCardCount = hands.ContainsKey(s) ? hands[s].Count : 0;
            return u;
        }

        public override void Join(Session s)
        {
            seats[s] = Enumerable.Range(0, Capacity).First(i => !seats.ContainsValue(i));
            base.Join(s);
        }

        public override void Leave(Session s)
        {
            Session was = owner;
            if (started && hands.ContainsKey(s)) Forfeit(s);
            base.Leave(s);
            seats.Remove(s);
            ready.Remove(s);
            if (owner != was && owner != null) PassOwner(owner);
        }

        /// <summary>
        /// A player leaving a match pays what a loser holding their cards pays (to the winner, at the end);
        /// the match ends when one player is left.
        /// </summary>
        void Forfeit(Session s)
        {
            long pay = Math.Min(Balance(s.account), Loss(s, null));
            Pay(s.account, -pay);
            forfeits += pay;
            hands.Remove(s);
            passed.Remove(s);
            Broadcast((int)WarpNotifyTypeCode.KICK_USER, new TurnData { userId = Id(s) }, s);
            if (lastPlayer == s)
            {
                lastPlayer = null;
                board = null;
                passed.Clear();
            }
            if (InMatch.Count < 2) End(InMatch[0]);
            else if (turn == s) NextTurn();
        }

        public override void Action(Request r, int type)
        {
            Session s = r.session;
            if (type == (int)WarpRequestTypeCode.SET_READY || type == (int)WarpRequestTypeCode.SET_UNREADY)
            {
                if (started)
                {
                    Refuse(r, (int)GAME_MESSAGETYPE.ROOM_MASTER, "a match is under way");
                    return;
                }
                bool on = type == (int)WarpRequestTypeCode.SET_READY;
                if (on) ready.Add(s);
                else ready.Remove(s);
                Broadcast((int)(on ? WarpNotifyTypeCode.SET_READY : WarpNotifyTypeCode.SET_UNREADY), new TurnData { userId = Id(s) });
            }
            else if (type == (int)WarpRequestTypeCode.START_MATCH)
            {
                if (s != owner || started) Refuse(r, (int)GAME_MESSAGETYPE.USER_READY, "only the owner starts, once");
                else if (players.Count < 2) Refuse(r, (int)GAME_MESSAGETYPE.USER_READY, "not enough players");
                else if (players.Any(p => p != owner && !ready.Contains(p))) Refuse(r, (int)GAME_MESSAGETYPE.USER_READY, "players not ready");
                else Deal();
            }
            else if (type == (int)GameRequestTypesCode_TLMNDL.SUBMIT_TURN)
            {
                List<CardData> cards = r.data["cards"] == null ? new List<CardData>() : Server.Read<List<CardData>>(r.data["cards"]);
                if (!started || turn != s || cards.Count == 0 || cards.Any(c => !hands[s].Any(h => Same(h, c)) || cards.Count(x => Same(x, c)) > 1) || !Allowed(cards))
                    Refuse(r, (int)GAME_MESSAGETYPE.CARDS, "cards not in the hand, not the player's turn or not allowed on the board");
                else Play(s, cards);
            }
            else if (type == (int)GameRequestTypesCode_TLMNDL.PASS_TURN)
            {
                if (!started || turn != s || board == null) Refuse(r, (int)GAME_MESSAGETYPE.PASS_TURN, "not the player's turn, or they lead");
                else Pass(s);
            }
            else base.Action(r, type);
        }

        /// <summary>
        /// Whether the game's rules let these cards go on the board (null when the player leads).
        /// </summary>
        protected virtual bool Allowed(List<CardData> cards) { return true; }

        /// <summary>
        /// How many cards the player is dealt.
        /// </summary>
        protected virtual int Dealt(Session p) { return HandSize; }

        /// <summary>
        /// Deals each player their cards in seat order, each told their own hand, and leaves the rest in the
        /// pile; a white win ends the match at once, else the match begins.
        /// </summary>
        protected virtual void Deal()
        {
            pile = stacked ?? NewDeck().OrderBy(c => server.random.Next()).ToList();
            stacked = null;
            started = true;
            foreach (Session p in players.OrderBy(p => seats[p]).ToList())
            {
                hands[p] = pile.Take(Dealt(p)).ToList();
                pile.RemoveRange(0, hands[p].Count);
                p.Notify(WarpNotifyTypeCode.START_MATCH, new TurnData { cards = hands[p] });
            }
            Session white = WhiteWinner();
            if (white != null)
            {
                Broadcast((int)WarpNotifyTypeCode.WHITE_WIN, new TurnData { userId = Id(white) });
                End(white);
            }
            else Begin();
        }

        /// <summary>
        /// The owner leads.
        /// </summary>
        protected virtual void Begin()
        {
            SetTurn(owner);
        }

        /// <summary>
        /// Tien Len's and Sam's white win: a player dealt the four 2s.
        /// </summary>
        protected virtual Session WhiteWinner()
        {
            return InMatch.FirstOrDefault(p => hands[p].Count(c => c.card == 2) == 4);
        }

        protected void SetTurn(Session s)
        {
            turn = s;
            turnEnds = server.now + TurnSeconds;
            Broadcast((int)WarpNotifyTypeCode.SET_TURN, new TurnData { userId = Id(s), time = TurnSeconds });
        }

        /// <summary>
        /// The turn goes to the next player in seat order who hasn't passed this round; coming back to the
        /// last player who played (everyone else passed) starts a fresh round that they lead.
        /// </summary>
        protected void NextTurn()
        {
            int from = seats[turn];
            foreach (Session next in InMatch.OrderBy(p => (seats[p] - from + Capacity - 1) % Capacity))
            {
                if (next == lastPlayer)
                {
                    passed.Clear();
                    board = null;
                    SetTurn(next);
                    return;
                }
                if (!passed.Contains(next))
                {
                    SetTurn(next);
                    return;
                }
            }
        }

        protected virtual void Play(Session s, List<CardData> cards)
        {
            hands[s].RemoveAll(h => cards.Any(c => Same(h, c)));
            board = cards;
            lastPlayer = s;
            Broadcast((int)WarpNotifyTypeCode.SUBMIT_TURN, new TurnData { userId = Id(s), cards = cards, remainCardCount = hands[s].Count });
            if (hands[s].Count == 0) End(s);
            else NextTurn();
        }

        protected void Pass(Session s)
        {
            passed.Add(s);
            Broadcast((int)WarpNotifyTypeCode.PASS_TURN, new TurnData { userId = Id(s) });
            NextTurn();
        }

        /// <summary>
        /// A turn that runs out passes, or plays the lowest card when the player leads.
        /// </summary>
        public override void Tick(double now)
        {
            if (!started || turn == null || now < turnEnds) return;
            if (board == null) Play(turn, hands[turn].OrderBy(Rank).ThenBy(c => c.face).Take(1).ToList());
            else Pass(turn);
        }

        /// <summary>
        /// What a loser pays the winner: the bet for each card left.
        /// </summary>
        protected virtual long Loss(Session loser, Session winner)
        {
            return (long)bet * hands[loser].Count;
        }

        /// <summary>
        /// Called at the end before the results go out, with the hands still dealt.
        /// </summary>
        protected virtual void Ending(Session winner)
        {
        }

        /// <summary>
        /// Every other player pays the winner what they lose (at most their balance); everyone hears each
        /// player's cards left and chip change (END_MATCH) and the balances (CHIP_CHANGE), and is to ready again.
        /// </summary>
        protected void End(Session winner)
        {
            Ending(winner);
            List<ResultData> results = new List<ResultData>();
            long won = forfeits;
            foreach (Session p in InMatch.Where(p => p != winner))
            {
                long pay = Math.Min(Balance(p.account), Loss(p, winner));
                Pay(p.account, -pay);
                won += pay;
                results.Add(new ResultData { userId = Id(p), chipChange = (int)-pay, cards = hands[p] });
            }
            Pay(winner.account, won);
            results.Insert(0, new ResultData { userId = Id(winner), chipChange = (int)won, cards = hands[winner] });
            started = false;
            turn = lastPlayer = null;
            board = null;
            forfeits = 0;
            hands.Clear();
            passed.Clear();
            ready.Clear();
            Broadcast((int)WarpNotifyTypeCode.END_MATCH, new TurnData { winnerId = Id(winner), results = results });
            Broadcast((int)WarpNotifyTypeCode.CHIP_CHANGE, Describe());
        }

        /// <summary>
        /// The room and its players; in a match, also the player's hand (cards), whose turn it is (userId)
        /// and the seconds left (time).
        /// </summary>
        public override void RoomInfo(Request r)
        {
            JsonObject info = Server.Json(Describe());
            if (started && hands.ContainsKey(r.session))
            {
                JsonObject now = Server.Json(new TurnData { userId = Id(turn), time = (int)Math.Ceiling(turnEnds - server.now), cards = hands[r.session] });
                foreach (string key in new[] { "userId", "time", "cards" }) info[key] = now[key].DeepClone();
            }
            r.Reply(0, info);
        }
    }

    public sealed partial class Server
    {
        void InitCardRooms()
        {
            roomKinds["TLMNDL"] = roomKinds["TLMNDL_SOLO"] = (server, lobbyId, name, bet, chipType) => new TienLenRoom(server, lobbyId, name, bet, chipType);
            roomKinds["SAM"] = roomKinds["SAM_SOLO"] = (server, lobbyId, name, bet, chipType) => new SamRoom(server, lobbyId, name, bet, chipType);
            roomKinds["PHOM"] = roomKinds["PHOM_SOLO"] = (server, lobbyId, name, bet, chipType) => new PhomRoom(server, lobbyId, name, bet, chipType);
            roomKinds["MAUBINH"] = (server, lobbyId, name, bet, chipType) => new MauBinhRoom(server, lobbyId, name, bet, chipType);
            // The next deal at a player's table starts with the given cards ("2_1 2_2 ...", card_face), dealt
            // in seat order, and goes on with the rest of a shuffled deck.
            Route("/admin/deck", (form, request) =>
            {
                Session s = sessions.Values.FirstOrDefault(x => x.account.user.userName == Field(form, "userName"));
                CardRoom room = s == null ? null : s.room as CardRoom;
                if (room == null) return null;
                List<CardData> top = Field(form, "cards").Split(' ', StringSplitOptions.RemoveEmptyEntries)
                    .Select(c => new CardData(int.Parse(c.Split('_')[0]), int.Parse(c.Split('_')[1]))).ToList();
                room.stacked = top.Concat(CardRoom.NewDeck().Where(c => !top.Any(t => CardRoom.Same(t, c))).OrderBy(c => random.Next())).ToList();
                return new JsonObject { ["status"] = 0 };
            });
        }
    }
}
