// Part of the game server stand-in: the three-card tables on CardRoom. Ba Cay (BACAY, BACAY_GA): the owner
// deals (chương); the others set their bet, one to ten times the room bet, before the match
// (XOCDIA_NOTIFY_USER_SET_BET; the room bet if they set none); "lật bài" shows a player's cards to all
// (SUBMIT_TURN); when all are shown, or the time runs out, each player's points are compared with the
// dealer's and paid at their bet; in Ba Cay Ga each player also puts the room bet in the chicken pot
// (NOTIFY_ON_CHICKEN_BET) and the best hand takes it. Lieng (LIENG): each player antes the room bet
// (NOTIFY_ON_CHICKEN_BET); in turn they raise by one to ten times the bet, call or fold (NOTIFY_USER_RAISE,
// _CALL, _FOLD; a turn that runs out folds); a round all have matched gathers the pot (NOTIFY_CALCULATE_POT)
// and one without a raise ends the match: the best hand, or the last one left, takes what the others put in.
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
    public class BaCayRoom : CardRoom
    {
        readonly Dictionary<Session, int> bets = new Dictionary<Session, int>();
        readonly HashSet<Session> shown = new HashSet<Session>();
        Session dealer;

        public BaCayRoom(Server server, int lobbyId, string lobbyName, int bet, int chipType) : base(server, lobbyId, lobbyName, bet, chipType)
        {
        }

        public override int HandSize { get { return 3; } }

        bool Ga { get { return lobbyName == "BACAY_GA"; } }

        int BetOf(Session s) { int b; return bets.TryGetValue(s, out b) ? b : bet; }

        /// <summary>
        /// The sum of the cards modulo 10 (ten and the face cards count 10); three face cards, 10, beat all.
        /// </summary>
        public static int Points(List<CardData> hand)
        {
            return hand.All(c => c.card > 10) ? 10 : hand.Sum(c => c.card < 10 ? c.card : 0) % 10;
        }

        /// <summary>
        /// A bet refused as the client reads it: a BadData of type CHIP under the result code.
        /// </summary>
        public static void RefuseBet(Request r, ResultCode code)
        {
            r.Reply((int)code, new BadData { type = (int)GAME_MESSAGETYPE.CHIP, desc = code.ToString() });
        }

        public override UserData Player(Session s)
        {
            UserData u = base.Player(s);
            u.properties = new UserProperties { user_bet = s == owner ? 0 : BetOf(s) };
            return u;
        }

        protected override Session WhiteWinner() { return null; }

        protected override void Deal()
        {
            shown.Clear();
            dealer = owner;
            base.Deal();
            if (Ga) Broadcast((int)WarpNotifyTypeCode.NOTIFY_ON_CHICKEN_BET, new CasinoTurnData { pot = bet * InMatch.Count });
        }

        public override void Action(Request r, int type)
        {
            Session s = r.session;
            if (type == (int)GameRequestTypesCode_BACAY.USER_SET_BET)
            {
                int amount = r.Int("bet");
                if (started || s == owner) RefuseBet(r, ResultCode.BAD_REQUEST_GAME_STARTED);
                else if (amount < bet || amount > 10 * bet) RefuseBet(r, ResultCode.XOCDIA_INVALID_CHIP);
                else if (amount > Balance(s.account)) RefuseBet(r, ResultCode.XOCDIA_MAX_BET);
                else
                {
                    bets[s] = amount;
                    Broadcast((int)WarpNotifyTypeCode.XOCDIA_NOTIFY_USER_SET_BET, new CasinoTurnData { userId = Id(s), bet = amount });
                }
            }
            else if (type == (int)GameRequestTypesCode_BACAY.SUBMIT_TURN)
            {
                if (!started || !hands.ContainsKey(s) || !shown.Add(s)) Refuse(r, (int)GAME_MESSAGETYPE.CARDS, "not in the match, or shown already");
                else
                {
                    Broadcast((int)WarpNotifyTypeCode.SUBMIT_TURN, new TurnData { userId = Id(s), cards = hands[s], remainCardCount = HandSize });
                    if (InMatch.All(shown.Contains)) Settle();
                }
            }
            else base.Action(r, type);
        }

        public override void Tick(double now)
        {
            if (started && now >= turnEnds) Settle();
        }

        void Settle()
        {
            End(hands.ContainsKey(dealer) ? dealer : InMatch[0]);
        }

        /// <summary>
        /// What a player pays the dealer (negative: is paid): their bet when the dealer has more points; in
        /// Ba Cay Ga also their stake in the chicken pot, less the whole pot for the best hand (the first
        /// in seat order of equal ones). A player leaving forfeits their bet.
        /// </summary>
        protected override long Loss(Session p, Session winner)
        {
            if (winner == null) return BetOf(p);
            long loss = Math.Sign(Points(hands[winner]) - Points(hands[p])) * (long)BetOf(p);
            if (Ga) loss += bet - (p == InMatch.OrderByDescending(x => Points(hands[x])).First() ? (long)bet * InMatch.Count : 0);
            return loss;
        }
    }

    public class LiengRoom : CardRoom
    {
        readonly Dictionary<Session, long> paid = new Dictionary<Session, long>();
        readonly Dictionary<Session, int> stakes = new Dictionary<Session, int>();
        readonly HashSet<Session> acted = new HashSet<Session>();
        int high, pot;
        bool raised;

        public LiengRoom(Server server, int lobbyId, string lobbyName, int bet, int chipType) : base(server, lobbyId, lobbyName, bet, chipType)
        {
        }

        public override int HandSize { get { return 3; } }

        /// <summary>
        /// Three of a kind (aces highest), then a straight (A-2-3 lowest, Q-K-A highest), then three face
        /// cards, then points.
        /// </summary>
        public static int Strength(List<CardData> hand)
        {
            List<int> r = hand.Select(c => c.card).OrderBy(x => x).ToList();
            if (r[0] == r[2]) return 300 + (r[0] == 1 ? 14 : r[0]);
            if (r[1] == r[0] + 1 && r[2] == r[1] + 1) return 200 + r[2];
            if (r[0] == 1 && r[1] == 12 && r[2] == 13) return 214;
            return BaCayRoom.Points(hand);
        }

        int Stake(Session s) { int v; return stakes.TryGetValue(s, out v) ? v : 0; }

        protected override Session WhiteWinner() { return null; }

        protected override void Deal()
        {
            stakes.Clear();
            acted.Clear();
            high = 0;
            raised = false;
            paid.Clear();
            foreach (Session p in players) paid[p] = bet;
            pot = bet * players.Count;
            base.Deal();
            Broadcast((int)WarpNotifyTypeCode.NOTIFY_ON_CHICKEN_BET, new CasinoTurnData { pot = pot });
        }

        public override void Action(Request r, int type)
        {
            Session s = r.session;
            bool raise = type == (int)GameRequestTypesCode_LIENG.USER_RAISE;
            if (!raise && type != (int)GameRequestTypesCode_LIENG.USER_CALL && type != (int)GameRequestTypesCode_LIENG.USER_FOLD)
            {
                base.Action(r, type);
                return;
            }
            int koin = raise ? r.Int("koin") : 0;
            int put = high - Stake(s) + koin;
            if (!started || turn != s) Refuse(r, type, "not the player's turn");
            else if (type == (int)GameRequestTypesCode_LIENG.USER_FOLD) Fold(s);
            else if (raise && (koin < bet || koin > 10 * bet)) BaCayRoom.RefuseBet(r, ResultCode.XOCDIA_INVALID_CHIP);
            else if (paid[s] + put > Balance(s.account)) BaCayRoom.RefuseBet(r, ResultCode.XOCDIA_MAX_BET);
            else
            {
                stakes[s] = Stake(s) + put;
                paid[s] += put;
                if (raise)
                {
                    high = stakes[s];
                    acted.Clear();
                    raised = true;
                }
                acted.Add(s);
                Broadcast((int)(raise ? WarpNotifyTypeCode.NOTIFY_USER_RAISE : WarpNotifyTypeCode.NOTIFY_USER_CALL), new TurnData { userId = Id(s), bet = stakes[s] });
                Next();
            }
        }

        void Fold(Session s)
        {
            passed.Add(s);
            Broadcast((int)WarpNotifyTypeCode.NOTIFY_USER_FOLD, new TurnData { userId = Id(s) });
            Next();
        }

        void Next()
        {
            List<Session> left = InMatch.Where(p => !passed.Contains(p)).ToList();
            if (left.Count == 1)
            {
                End(left[0]);
                return;
            }
            if (left.All(acted.Contains))
            {
                pot += stakes.Values.Sum();
                stakes.Clear();
                acted.Clear();
                high = 0;
                Broadcast((int)WarpNotifyTypeCode.NOTIFY_CALCULATE_POT, new TurnData { pot = pot });
                if (!raised)
                {
                    End(left.OrderByDescending(p => Strength(hands[p])).First());
                    return;
                }
                raised = false;
            }
            NextTurn();
        }

        public override void Tick(double now)
        {
            if (started && turn != null && now >= turnEnds) Fold(turn);
        }

        /// <summary>
        /// A loser (or a leaver) pays what they put in the pot.
        /// </summary>
        protected override long Loss(Session p, Session winner)
        {
            return paid[p];
        }
    }

    public sealed partial class Server
    {
        void InitBaCayRooms()
        {
            roomKinds["BACAY"] = roomKinds["BACAY_GA"] = (server, lobbyId, name, bet, chipType) => new BaCayRoom(server, lobbyId, name, bet, chipType);
            roomKinds["LIENG"] = (server, lobbyId, name, bet, chipType) => new LiengRoom(server, lobbyId, name, bet, chipType);
        }
    }
}
