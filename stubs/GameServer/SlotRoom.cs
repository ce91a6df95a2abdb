// Part of the game server stand-in: the slot machine's rooms (lobby SLOT), one player each, at the bet of
// a slot room of the lobby's data: spins drawn per reel from the strips of data.json "slotMachine" and
// paid on the lines the player chose by its paytable (trial spins pay nothing and cost nothing), free
// spins, the slot room's jackpot (grown by bets, paid on five jackpot faces and pushed with SetJackpot),
// and the jackpot and user histories.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace GameServer
{
    public class SlotRoom : GameRoom
    {
        public readonly RoomSlot slot;
        int freeSpins;

        public SlotRoom(Server server, int lobbyId, string lobbyName, int bet, int chipType) : base(server, lobbyId, lobbyName, bet, chipType)
        {
            slot = server.slotRooms.First(x => x.bet == bet);
        }

        public override int Capacity { get { return 1; } }

        public override RoomInfo Info()
        {
            RoomInfo info = base.Info();
            info.id = slot.id;
            info.funds = (int)slot.funds;
            return info;
        }

        public override void Action(Request r, int type)
        {
            if (type == (int)GameRequestTypesCode_SLOT.START_MATCH) Spin(r);
            else if (type == (int)GameRequestTypesCode_SLOT.GET_JACKPOT_HISTORY || type == (int)GameRequestTypesCode_SLOT.GET_USER_HISTORY)
                r.Reply(0, new SLOT_ResultData { type = type, history = server.SlotHistory(type == (int)GameRequestTypesCode_SLOT.GET_JACKPOT_HISTORY ? null : r.session.account, slot.id) });
            else base.Action(r, type);
        }

        void Spin(Request r)
        {
            JsonNode d = server.data["slotMachine"];
            JsonArray paylines = d["lines"].AsArray();
            List<int> lines = r.data["lines"].AsArray().Select(x => (int)x).Where(x => x >= 1 && x <= paylines.Count).Distinct().ToList();
            Account a = r.session.account;
            bool real = r.Int("mode") == 1;
            bool free = real && freeSpins > 0;
            int cost = free ? 0 : lines.Count * bet;
            if (lines.Count == 0)
            {
                r.Reply((int)ResultCode.BAD_REQUEST, new BadData { type = (int)GameRequestTypesCode_SLOT.START_MATCH, desc = "no line" });
                return;
            }
            if (real && Balance(a) < cost)
            {
                r.Reply((int)ResultCode.XOCDIA_MIN_BET, new BadData { type = (int)GAME_MESSAGETYPE.USER_READY, desc = "not enough money" });
                return;
            }
            int rows = (int)d["rows"];
            List<int[]> faces = d["reels"].AsArray().Select(reel =>
            {
                int[] strip = Server.Read<int[]>(reel);
                int stop = server.random.Next(strip.Length);
                return Enumerable.Range(0, rows).Select(row => strip[(stop + row) % strip.Length]).ToArray();
            }).ToList();
            List<PayLine> pays = PayLines(d, faces, lines);
            int jackpotFace = (int)d["jackpotFace"], freeFace = (int)d["freeFace"];
            long win = pays.Sum(p => bet * (long)d["paytable"][Face(faces, p) - 1][p.matched.Count - 3]);
            int wonFree = pays.Where(p => Face(faces, p) == freeFace).Sum(p => (int)d["freeSpins"][p.matched.Count - 3]);
            bool jackpot = pays.Any(p => Face(faces, p) == jackpotFace && p.matched.Count == faces.Count);
            if (real)
            {
                if (free) freeSpins--;
                Pay(a, -cost);
                server.SetJackpot(slot.id, slot.funds + cost * (int)d["jackpotPercent"] / 100);
            }
            if (jackpot) win += slot.funds;
            if (real)
            {
                freeSpins += wonFree;
                Pay(a, win);
                if (jackpot) server.SetJackpot(slot.id, bet * (long)d["jackpotSeed"]);
                server.AddSlotHistory(a, slot.id, new SlotHistory
                {
                    displayName = a.user.displayName, time = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), bet = bet, total = cost, win = win,
                    code = jackpot ? 1 : free ? 2 : win > 0 ? 3 : 0
                }, jackpot);
            }
            JsonObject reply = Server.Json(new SLOT_ResultData
            {
                type = (int)GameRequestTypesCode_SLOT.START_MATCH, payLines = pays, winGolds = (int)win, freeSpin = freeSpins,
                gold = (int)Balance(a), isWinJackpot = jackpot
            });
            reply["faces"] = JsonSerializer.SerializeToNode(faces);
            r.Reply(0, reply);
        }

        static int Face(List<int[]> faces, PayLine p)
        {
            return faces[0][p.matched[0]];
        }

        /// <summary>
        /// The chosen lines (1-based into the data's "lines", each a row per reel) whose faces from the
        /// first reel on are the same on three reels or more; matched holds those cells, reel * rows + row.
        /// </summary>
        public static List<PayLine> PayLines(JsonNode d, List<int[]> faces, List<int> lines)
        {
            List<PayLine> pays = new List<PayLine>();
            foreach (int line in lines)
            {
                int[] rowOf = Server.Read<int[]>(d["lines"][line - 1]);
                int count = 1;
                while (count < faces.Count && faces[count][rowOf[count]] == faces[0][rowOf[0]]) count++;
                if (count >= 3)
                    pays.Add(new PayLine { line = line, matched = Enumerable.Range(0, count).Select(reel => reel * faces[reel].Length + rowOf[reel]).ToList() });
            }
            return pays;
        }
    }

    public sealed partial class Server
    {
        readonly Dictionary<int, List<SlotHistory>> slotJackpots = new Dictionary<int, List<SlotHistory>>();
        readonly Dictionary<KeyValuePair<int, int>, List<SlotHistory>> slotPlays = new Dictionary<KeyValuePair<int, int>, List<SlotHistory>>();
        int nextSlotRound = 1;

        void InitSlotMachine()
        {
            roomKinds["SLOT"] = (server, lobbyId, lobbyName, bet, chipType) => new SlotRoom(server, lobbyId, lobbyName, bet, chipType);
        }

        /// <summary>
        /// The jackpot wins of a slot room (account null) or an account's spins there, latest first.
        /// </summary>
        public List<SlotHistory> SlotHistory(Account a, int slotId)
        {
            List<SlotHistory> rows;
            if (a == null) slotJackpots.TryGetValue(slotId, out rows);
            else slotPlays.TryGetValue(new KeyValuePair<int, int>(a.user.id, slotId), out rows);
            return rows ?? new List<SlotHistory>();
        }

        public void AddSlotHistory(Account a, int slotId, SlotHistory row, bool jackpot)
        {
            row.id = nextSlotRound++;
            KeyValuePair<int, int> key = new KeyValuePair<int, int>(a.user.id, slotId);
            if (!slotPlays.ContainsKey(key)) slotPlays[key] = new List<SlotHistory>();
            slotPlays[key].Insert(0, row);
            if (!jackpot) return;
            if (!slotJackpots.ContainsKey(slotId)) slotJackpots[slotId] = new List<SlotHistory>();
            slotJackpots[slotId].Insert(0, row);
        }
    }
}
