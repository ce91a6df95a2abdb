// Part of the game server stand-in: Tai Xiu, one table per chip type running rounds on the server's clock
// (betting, balancing with a refund of the larger side's unmatched part, the result), its subscribers, bets,
// clearing and each player's history.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
    public sealed partial class Server
    {
        sealed class TaiXiuBet
        {
            public Session session;
            public int pot;
            public int amount;
        }

        sealed class TaiXiuTable
        {
            public int chipType;
            public int state;
            public int round = 1;
            public double until;
            public readonly List<Vi> history = new List<Vi>();
            public readonly List<TaiXiuBet> bets = new List<TaiXiuBet>();
        }

        readonly List<TaiXiuTable> taiXiuTables = new List<TaiXiuTable>();
        readonly Dictionary<Session, int> taiXiuSubscribers = new Dictionary<Session, int>();
        readonly Dictionary<Account, List<TXHistory>> taiXiuHistory = new Dictionary<Account, List<TXHistory>>();

        void InitTaiXiu()
        {
            for (int chipType = 0; chipType < 2; chipType++)
            {
                TaiXiuTable t = new TaiXiuTable { chipType = chipType, until = TaiXiuTime("betting") };
                for (int i = 0; i < 20; i++) t.history.Add(RollDice());
                taiXiuTables.Add(t);
            }
            SessionClosed += s => taiXiuSubscribers.Remove(s);
            OnTick(now =>
            {
                foreach (TaiXiuTable t in taiXiuTables)
                    if (now >= t.until) NextTaiXiuState(t);
            });
        }

        // The ResultCode the client reads as "the new round has not started" (no betting now).
        const int TaiXiuNotBetting = 23;

        static void Credit(Account a, int chipType, long amount)
        {
            if (chipType == 0) a.user.koin += amount;
            else a.user.gold += amount;
        }

        double TaiXiuTime(string phase) { return Read<double>(data["taiXiu"][phase]); }

        Vi RollDice()
        {
            Vi vi = new Vi { faces = new List<int> { random.Next(1, 7), random.Next(1, 7), random.Next(1, 7) } };
            vi.point = vi.faces.Sum();
            return vi;
        }

        int Pot(TaiXiuTable t, int pot) { return t.bets.Where(b => b.pot == pot).Sum(b => b.amount); }

        int Stake(TaiXiuTable t, Session s, int pot) { return t.bets.Where(b => b.session == s && b.pot == pot).Sum(b => b.amount); }

        TaiXiuRoom TaiXiuRoomOf(TaiXiuTable t)
        {
            return new TaiXiuRoom
            {
                chipType = t.chipType, state = t.state, timeCountDown = (int)Math.Ceiling(t.until - now),
                minBet = Pot(t, 0), maxBet = Pot(t, 1),
                minCount = t.bets.Where(b => b.pot == 0).Select(b => b.session).Distinct().Count(),
                maxCount = t.bets.Where(b => b.pot == 1).Select(b => b.session).Distinct().Count()
            };
        }

        IEnumerable<Session> TaiXiuSubscribersOf(TaiXiuTable t)
        {
            return taiXiuSubscribers.Where(p => p.Value == t.chipType).Select(p => p.Key).ToList();
        }

        void TaiXiuNotify(TaiXiuTable t, int type)
        {
            foreach (Session s in TaiXiuSubscribersOf(t))
                s.Notify(WarpNotifyTypeCode.TAI_XIU, new TaiXiuData { type = type, room = TaiXiuRoomOf(t) });
        }

        void NextTaiXiuState(TaiXiuTable t)
        {
            if (t.state == 0)
            {
                t.state = 1;
                t.until = now + TaiXiuTime("balancing");
                BalanceTaiXiu(t);
            }
            else if (t.state == 1)
            {
                t.state = 2;
                t.until = now + TaiXiuTime("result");
                SettleTaiXiu(t);
            }
            else
            {
                t.state = 0;
                t.until = now + TaiXiuTime("betting");
                t.round++;
                t.bets.Clear();
                TaiXiuNotify(t, (int)TaiXiuNotifyType.START_MATCH);
            }
        }

        /// <summary>
        /// The larger side's bets, latest first, are refunded until both sides are equal.
        /// </summary>
        void BalanceTaiXiu(TaiXiuTable t)
        {
            int larger = Pot(t, 1) > Pot(t, 0) ? 1 : 0;
            int excess = Pot(t, larger) - Pot(t, 1 - larger);
            Dictionary<Session, int> paybacks = new Dictionary<Session, int>();
            for (int i = t.bets.Count - 1; i >= 0 && excess > 0; i--)
            {
                TaiXiuBet b = t.bets[i];
                if (b.pot != larger) continue;
                int back = Math.Min(b.amount, excess);
                b.amount -= back;
                excess -= back;
                Credit(b.session.account, t.chipType, back);
                paybacks[b.session] = (paybacks.ContainsKey(b.session) ? paybacks[b.session] : 0) + back;
            }
            t.bets.RemoveAll(b => b.amount == 0);
            TaiXiuNotify(t, (int)TaiXiuNotifyType.UPDATE_INFO);
            foreach (KeyValuePair<Session, int> p in paybacks)
                p.Key.Notify(WarpNotifyTypeCode.TAI_XIU, new TaiXiuData { type = (int)TaiXiuNotifyType.PAYBACK, room = TaiXiuRoomOf(t), pot = larger, payback = p.Value });
        }

        void SettleTaiXiu(TaiXiuTable t)
        {
            Vi vi = RollDice();
            int winner = vi.point > 10 ? 1 : 0;
            t.history.Add(vi);
            if (t.history.Count > 20) t.history.RemoveAt(0);
            Dictionary<Account, int> changes = new Dictionary<Account, int>();
            foreach (Session s in t.bets.Select(b => b.session).Distinct())
            {
                int won = Stake(t, s, winner), lost = Stake(t, s, 1 - winner);
                Credit(s.account, t.chipType, 2 * won);
                changes[s.account] = won - lost;
                List<TXHistory> list;
                if (!taiXiuHistory.TryGetValue(s.account, out list)) taiXiuHistory[s.account] = list = new List<TXHistory>();
                list.Insert(0, new TXHistory
                {
                    id = t.round, chipType = t.chipType, time = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
                    betMax = Stake(t, s, 1), betMin = Stake(t, s, 0), win = won - lost,
                    result = string.Join("-", vi.faces) + " " + (winner == 1 ? "Tài" : "Xỉu")
                });
            }
            foreach (Session s in TaiXiuSubscribersOf(t))
            {
                int change;
                changes.TryGetValue(s.account, out change);
                s.Notify(WarpNotifyTypeCode.TAI_XIU, new TaiXiuData
                {
                    type = (int)TaiXiuNotifyType.END_MATCH, room = TaiXiuRoomOf(t), vi = vi,
                    chip = GameRoom.Balance(s.account, t.chipType), chipChange = change
                });
            }
        }

        [Handles(WarpRequestTypeCode.TAI_XIU)]
        void TaiXiu(Request r)
        {
            int type = r.Int("type");
            int chipType;
            TaiXiuTable t = taiXiuSubscribers.TryGetValue(r.session, out chipType) ? taiXiuTables[chipType] : null;
            if (type == (int)TaiXiuRequestType.SUBSCRIBE)
            {
                t = taiXiuTables[r.Int("chipType") == 0 ? 0 : 1];
                taiXiuSubscribers[r.session] = t.chipType;
                r.Reply(0, new TaiXiuData { type = type, room = TaiXiuRoomOf(t), history = t.history });
                r.session.Notify(WarpNotifyTypeCode.TAI_XIU, new TaiXiuData { type = (int)TaiXiuNotifyType.UPDATE_INFO, room = TaiXiuRoomOf(t) });
            }
            else if (t == null)
            {
                r.Reply((int)ResultCode.BAD_REQUEST, new TaiXiuData { type = type, ResultCode = (int)ResultCode.BAD_REQUEST });
            }
            else if (type == (int)TaiXiuRequestType.ADD_BET)
            {
                int pot = r.Int("pot"), bet = r.Int("bet");
                int code = t.state != 0 ? TaiXiuNotBetting
                    : pot < 0 || pot > 1 || bet <= 0 ? (int)ResultCode.BAD_REQUEST
                    : GameRoom.Balance(r.session.account, t.chipType) < bet ? (int)ResultCode.NOT_ENOUGH_MONEY : 0;
                if (code == 0)
                {
                    Credit(r.session.account, t.chipType, -bet);
                    t.bets.Add(new TaiXiuBet { session = r.session, pot = pot, amount = bet });
                }
                r.Reply(code, new TaiXiuData { type = type, ResultCode = code, pot = pot, total = Stake(t, r.session, pot), totalPot = Pot(t, pot) });
                if (code == 0) TaiXiuNotify(t, (int)TaiXiuNotifyType.UPDATE_INFO);
            }
            else if (type == (int)TaiXiuRequestType.CLEAR_BET)
            {
                if (t.state != 0)
                {
                    r.Reply(TaiXiuNotBetting, new TaiXiuData { type = type, ResultCode = TaiXiuNotBetting });
                    return;
                }
                foreach (TaiXiuBet b in t.bets.Where(b => b.session == r.session)) Credit(r.session.account, t.chipType, b.amount);
                t.bets.RemoveAll(b => b.session == r.session);
                r.Reply(0, new TaiXiuData { type = type });
                TaiXiuNotify(t, (int)TaiXiuNotifyType.UPDATE_INFO);
            }
            else if (type == (int)TaiXiuRequestType.GET_USER_HISTORY)
            {
                List<TXHistory> list;
                taiXiuHistory.TryGetValue(r.session.account, out list);
                JsonObject reply = Json(new RootTXHistory { history = list ?? new List<TXHistory>() });
                reply["type"] = type;
                r.Reply(0, reply);
            }
            else
            {
                r.Reply((int)ResultCode.BAD_REQUEST, new TaiXiuData { type = type, ResultCode = (int)ResultCode.BAD_REQUEST });
            }
        }
    }
}
