// Part of the game server stand-in: the Mau Binh table (MAUBINH) on CardRoom. Each player is dealt 13 cards and
// has two turns' time to arrange them in three chi of 5, 5 and 3 cards (SUBMIT_SUITE, announced by
// USER_SUBMIT_SUITE) or take them back (CANCEL_SUBMIT_SUITE); one who hasn't when the time runs out keeps the
// chi as dealt. When all have submitted, each chi is compared by poker hand rank, every player with every
// other, one bet to the better (COMPARE_CHI, chi 1 to 3 two seconds apart); then the match ends, the player
// most ahead as its winner, and each player pays or is paid what they lost or won on the chi.
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
    public class MauBinhRoom : CardRoom
    {
        readonly Dictionary<Session, List<List<CardData>>> chis = new Dictionary<Session, List<List<CardData>>>();
        Dictionary<Session, long> net;

        public MauBinhRoom(Server server, int lobbyId, string lobbyName, int bet, int chipType) : base(server, lobbyId, lobbyName, bet, chipType)
        {
        }

        protected override Session WhiteWinner() { return null; }

        /// <summary>
        /// Above 0 when chi a beats chi b, below when it loses, 0 when they tie.
        /// </summary>
        public static int CompareChi(List<CardData> a, List<CardData> b)
        {
            int[] x = CardLogic.ChiValue(a), y = CardLogic.ChiValue(b);
            for (int i = 0; i < x.Length && i < y.Length; i++)
            {
                if (x[i] != y[i])
                    return x[i].CompareTo(y[i]);
            }
            return 0;
        }

        protected override void Begin()
        {
            chis.Clear();
            net = null;
            turnEnds = server.now + 2 * TurnSeconds;
        }

        public override void Action(Request r, int type)
        {
            Session s = r.session;
            bool sorting = started && net == null && hands.ContainsKey(s);
            if (type == (int)GameRequestTypesCode_MAUBINH.SUBMIT_SUITE)
            {
                List<List<CardData>> suites = r.data["suites"] == null ? new List<List<CardData>>() : Server.Read<List<List<CardData>>>(r.data["suites"]);
                List<CardData> all = suites.SelectMany(x => x).ToList();
                if (!sorting || !suites.Select(x => x.Count).SequenceEqual(new[] { 5, 5, 3 }) || all.Select(c => c.ToString()).Distinct().Count() != 13 || !all.All(c => hands[s].Any(h => Same(h, c))))
                    Refuse(r, type, "three chi of 5, 5 and 3 of the player's cards");
                else
                {
                    chis[s] = suites;
                    Broadcast((int)WarpNotifyTypeCode.USER_SUBMIT_SUITE, new TurnData { userId = Id(s) });
                    if (InMatch.All(chis.ContainsKey)) Compare();
                }
            }
            else if (type == (int)GameRequestTypesCode_MAUBINH.CANCEL_SUBMIT_SUITE)
            {
                if (!sorting || !chis.Remove(s)) Refuse(r, type, "no chi submitted");
                else Broadcast((int)WarpNotifyTypeCode.CANCEL_SUBMIT_SUITE, new TurnData { userId = Id(s) });
            }
            else base.Action(r, type);
        }

        public override void Tick(double now)
        {
            if (!started || net != null || now < turnEnds) return;
            foreach (Session p in InMatch.Where(p => !chis.ContainsKey(p)))
                chis[p] = new List<List<CardData>> { hands[p].Take(5).ToList(), hands[p].Skip(5).Take(5).ToList(), hands[p].Skip(10).ToList() };
            Compare();
        }

        void Compare()
        {
            List<Session> ps = InMatch;
            Dictionary<Session, long> mine = net = ps.ToDictionary(p => p, p => 0L);
            for (int i = 0; i < 3; i++)
            {
                MAUBINH_Chi chi = new MAUBINH_Chi { chi = i + 1, results = new List<ResultData>() };
                foreach (Session p in ps)
                {
                    int won = ps.Sum(o => Math.Sign(CompareChi(chis[p][i], chis[o][i])));
                    net[p] += (long)won * bet;
                    chi.results.Add(new ResultData { userId = Id(p), chipChange = won * bet, cards = chis[p][i] });
                }
                server.After(2 * i, () => { if (started && net == mine) Broadcast((int)WarpNotifyTypeCode.COMPARE_CHI, chi); });
            }
            server.After(6, () => { if (started && net == mine) End(InMatch.OrderByDescending(p => net[p]).First()); });
        }

        /// <summary>
        /// What the player lost on the chi (negative when they won); one leaving before the comparison pays 3 bets.
        /// </summary>
        protected override long Loss(Session loser, Session winner)
        {
            return net == null ? 3L * bet : -net[loser];
        }
    }
}
