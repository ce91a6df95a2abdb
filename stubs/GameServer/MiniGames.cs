// Part of the game server stand-in: the mini games Lucky Spin and Mini Poker (request types 97 and 98):
// subscribing, spins drawn with the server's random and paid by the paytables of data.json, a jackpot per
// game that grows with every spin, is paid out and pushed to the subscribers, and the jackpot and user
// histories.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
    public sealed partial class Server
    {
        readonly Dictionary<MINIGAME_ID, int> miniJackpots = new Dictionary<MINIGAME_ID, int>();
        readonly Dictionary<MINIGAME_ID, Dictionary<Session, int>> miniSubscribers = new Dictionary<MINIGAME_ID, Dictionary<Session, int>>();
        readonly Dictionary<MINIGAME_ID, List<SlotHistory>> miniJackpotHistory = new Dictionary<MINIGAME_ID, List<SlotHistory>>();
        readonly Dictionary<KeyValuePair<MINIGAME_ID, Account>, List<SlotHistory>> miniUserHistory = new Dictionary<KeyValuePair<MINIGAME_ID, Account>, List<SlotHistory>>();
        int nextMiniRound = 1;

        void InitMiniGames()
        {
            foreach (MINIGAME_ID id in new[] { MINIGAME_ID.MINI_SPIN, MINIGAME_ID.MINI_POKER })
            {
                miniJackpots[id] = Read<int>(MiniData(id)["jackpotSeed"]);
                miniSubscribers[id] = new Dictionary<Session, int>();
                miniJackpotHistory[id] = new List<SlotHistory>();
            }
            SessionClosed += s => { foreach (Dictionary<Session, int> subs in miniSubscribers.Values) subs.Remove(s); };
        }

        JsonNode MiniData(MINIGAME_ID id) { return data["miniGames"][id == MINIGAME_ID.MINI_SPIN ? "luckySpin" : "miniPoker"]; }

        [Handles(WarpRequestTypeCode.MINIGAME_AI)]
        [Handles(WarpRequestTypeCode.MINIGAME_CAROSCORE)]
        void MiniGame(Request r)
        {
            MINIGAME_ID id = (MINIGAME_ID)r.code;
            int type = r.Int("type");
            Dictionary<Session, int> subs = miniSubscribers[id];
            List<SlotHistory> mine;
            KeyValuePair<MINIGAME_ID, Account> key = new KeyValuePair<MINIGAME_ID, Account>(id, r.session.account);
            miniUserHistory.TryGetValue(key, out mine);
            if (type == (int)MINIGAME.SUBSCRIBE_ROOM)
            {
                subs[r.session] = Math.Max(r.Int("bet"), Read<int>(MiniData(id)["price"]));
                r.Reply(0, new Mini_RootData { id = id, type = type, jackpot = miniJackpots[id] });
            }
            else if (type == (int)MINIGAME.GET_JACKPOT_HISTORY)
                r.Reply(0, new Mini_RootData { id = id, type = type, history = miniJackpotHistory[id] });
            else if (type == (int)MINIGAME.GET_USER_HISTORY)
                r.Reply(0, new Mini_RootData { id = id, type = type, history = mine ?? new List<SlotHistory>() });
            else if (!subs.ContainsKey(r.session))
                r.Reply((int)ResultCode.BAD_REQUEST, new BadData { type = type, desc = "not subscribed" });
            else if (type == (int)MINIGAME.UNSUBSCRIBE_ROOM)
            {
                subs.Remove(r.session);
                r.Reply(0, new Mini_RootData { id = id, type = type });
            }
            else if (type == (int)MINIGAME.START_MATCH)
            {
                UserData user = r.session.account.user;
                int bet = subs[r.session];
                if (user.gold < bet)
                {
                    r.Reply((int)ResultCode.NOT_ENOUGH_MONEY, new BadData { type = type, desc = "not enough money" });
                    return;
                }
                user.gold -= bet;
                miniJackpots[id] += bet * Read<int>(MiniData(id)["jackpotPercent"]) / 100;
                Mini_RootData result = id == MINIGAME_ID.MINI_SPIN ? SpinLucky() : DealMiniPoker(bet);
                if (result.isWinJackpot)
                {
                    result.winGolds = miniJackpots[id];
                    miniJackpots[id] = Read<int>(MiniData(id)["jackpotSeed"]);
                }
                user.gold += result.winGolds;
                user.koin += result.winChips;
                string time = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                SlotHistory row = new SlotHistory { id = nextMiniRound++, displayName = user.displayName, time = time, bet = bet, win = result.winGolds, gold = result.winGolds, total = result.winGolds - bet };
                if (mine == null) miniUserHistory[key] = mine = new List<SlotHistory>();
                mine.Insert(0, row);
                if (result.isWinJackpot) miniJackpotHistory[id].Insert(0, row);
                result.id = id;
                result.type = type;
                result.jackpot = miniJackpots[id];
                result.gold = (int)user.gold;
                result.koin = (int)user.koin;
                r.Reply(0, result);
                foreach (Session s in subs.Keys.Where(s => s != r.session))
                    s.Notify(WarpNotifyTypeCode.NOTIFY_MINI_ROOM_CHANGED, new Mini_RootData { id = id, jackpot = miniJackpots[id] });
            }
            else
                r.Reply((int)ResultCode.BAD_REQUEST, new BadData { type = type, desc = "unknown" });
        }

        /// <summary>
        /// Lucky Spin: the large ring (faces 1-12) pays gold, its jackpot faces the jackpot; the small ring
        /// (faces 1-8) pays koin.
        /// </summary>
        Mini_RootData SpinLucky()
        {
            JsonNode d = MiniData(MINIGAME_ID.MINI_SPIN);
            Vi vi = new Vi { largFace = random.Next(1, 13), smallFace = random.Next(1, 9) };
            return new Mini_RootData
            {
                vi = vi, isWinJackpot = d["jackpotFaces"].AsArray().Any(f => Read<int>(f) == vi.largFace),
                winGolds = Read<int>(d["large"][vi.largFace - 1]), winChips = Read<int>(d["small"][vi.smallFace - 1])
            };
        }

        /// <summary>
        /// Mini Poker: five cards of 52 (value / 4 the rank, ace first; value % 4 the suit), the hand
        /// ranked 0 (nothing) to 9 (royal flush, the jackpot) and paid the paytable's multiple of the bet.
        /// </summary>
        Mini_RootData DealMiniPoker(int bet)
        {
            List<int> deck = Enumerable.Range(0, 52).ToList();
            List<int> cards = new List<int>();
            for (int i = 0; i < 5; i++)
            {
                int at = random.Next(deck.Count);
                cards.Add(deck[at]);
                deck.RemoveAt(at);
            }
            int[] count = new int[13];
            foreach (int c in cards) count[c / 4]++;
            int[] groups = count.Where(n => n > 0).OrderByDescending(n => n).ToArray();
            int[] ranks = cards.Select(c => c / 4).OrderBy(n => n).ToArray();
            bool flush = cards.All(c => c % 4 == cards[0] % 4);
            bool royal = groups.Length == 5 && ranks[0] == 0 && ranks[1] == 9;
            bool straight = groups.Length == 5 && (ranks[4] - ranks[0] == 4 || royal);
            int hand = straight && flush ? (royal ? 9 : 8) : groups[0] == 4 ? 7 : groups[0] == 3 && groups[1] == 2 ? 6
                : flush ? 5 : straight ? 4 : groups[0] == 3 ? 3 : groups[0] == 2 && groups[1] == 2 ? 2
                : groups[0] == 2 && new[] { 0, 10, 11, 12 }.Any(n => count[n] == 2) ? 1 : 0;
            return new Mini_RootData
            {
                cards = cards, hand = hand, isWinJackpot = hand == 9,
                winGolds = (int)(bet * Read<double>(MiniData(MINIGAME_ID.MINI_POKER)["paytable"][hand]))
            };
        }
    }
}
