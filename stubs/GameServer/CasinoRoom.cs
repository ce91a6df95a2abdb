// Part of the game server stand-in: the Xoc Dia and Bau Cua rooms, one per lobby and chip type, seating many:
// the round's states on the server's clock pushed to the room (DEAL, BET with its countdown, WAIT, END with
// the result, CALCULATE), bets on the six doors and their clearing relayed to the room, the result drawn
// (four coins or three dice) and settled by the paytable of data.json, the players list and the history.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
    public sealed class CasinoRoom : GameRoom
    {
        sealed class Bet
        {
            public Account account;
            public int pot;
            public int amount;
        }

        // The result code the client reads as "no more than three doors".
        const int TooManyDoors = 32;

        // Xoc Dia: the door won by the number of red coins (0 to 4) besides even (door 1) or odd (door 2).
        static readonly int[] xocdiaDoorOfRed = { 4, 6, 0, 5, 3 };

        readonly JsonNode rules;
        readonly List<Bet> bets = new List<Bet>();
        readonly List<CasinoVi> history = new List<CasinoVi>();
        CasinoVi vi;
        int state;
        double until;

        public CasinoRoom(Server server, int lobbyId, string lobbyName, int bet, int chipType) : base(server, lobbyId, lobbyName, bet, chipType)
        {
            rules = server.data["casino"];
            for (int i = 0; i < Server.Read<int>(rules["history"]); i++) history.Add(Draw());
            until = server.now + Time();
        }

        double Time() { return Server.Read<double>(rules["times"][((CASINOGameState)state).ToString()]); }

        public override int Capacity { get { return Server.Read<int>(rules["capacity"]); } }

        CasinoVi Draw()
        {
            CasinoVi v = new CasinoVi { pots = new List<int>() };
            if (lobbyName == "XOCDIA")
            {
                v.faces = Enumerable.Range(0, 4).Select(i => server.random.Next(2)).ToList();
                int red = v.faces.Sum();
                v.mainPot = red % 2 == 0 ? 1 : 2;
                v.pots.Add(v.mainPot);
                if (xocdiaDoorOfRed[red] > 0) v.pots.Add(xocdiaDoorOfRed[red]);
            }
            else
            {
                v.faces = Enumerable.Range(0, 3).Select(i => server.random.Next(1, 7)).ToList();
                v.pots = v.faces.Distinct().OrderBy(f => f).ToList();
            }
            return v;
        }

        /// <summary>
        /// What a bet gets back: its stake and the stake times the door's odds (Xoc Dia), or times the odds of
        /// the number of dice showing its face (Bau Cua); nothing on a losing door.
        /// </summary>
        long Payout(Bet b)
        {
            if (!vi.pots.Contains(b.pot)) return 0;
            double odds = Server.Read<double>(lobbyName == "XOCDIA" ? rules["XOCDIA"]["oddsByDoor"][b.pot - 1] : rules["BAUCUA"]["oddsByDice"][vi.faces.Count(f => f == b.pot)]);
            return b.amount + (long)(b.amount * odds);
        }

        int Stake(Account a, int pot) { return bets.Where(b => b.account == a && b.pot == pot).Sum(b => b.amount); }

        List<Slot> Slots() { return Enumerable.Range(1, 6).Select(p => new Slot { pot = p, bet = bets.Where(b => b.pot == p).Sum(b => b.amount) }).ToList(); }

        public override RoomInfo Info()
        {
            RoomInfo info = base.Info();
            info.state = state;
            info.timeCountDown = (int)Math.Ceiling(until - server.now);
            info.slots = Slots();
            info.vi = state >= (int)CASINOGameState.END ? vi : null;
            info.history = history;
            return info;
        }

        public override UserData Player(Session s)
        {
            UserData u = base.Player(s);
            int[] stake = Enumerable.Range(1, 6).Select(p => Stake(s.account, p)).ToArray();
            u.properties = new UserProperties
            {
                user_bet = stake.Sum(), pot_bet_1 = stake[0], pot_bet_2 = stake[1], pot_bet_3 = stake[2],
                pot_bet_4 = stake[3], pot_bet_5 = stake[4], pot_bet_6 = stake[5]
            };
            return u;
        }

        public override void Tick(double now)
        {
            if (now < until) return;
            state = (state + 1) % 5;
            until = now + Time();
            if (state == (int)CASINOGameState.CALCULATE) bets.Clear();
            if (state == (int)CASINOGameState.END)
            {
                vi = Draw();
                history.Add(vi);
                if (history.Count > 30) history.RemoveAt(0);
                foreach (Bet b in bets) Pay(b.account, Payout(b));
            }
            Broadcast((int)WarpNotifyTypeCode.ROOM_STATE_CHANGED, Info());
            if (state == (int)CASINOGameState.END)
                Broadcast((int)WarpNotifyTypeCode.CHIP_CHANGE, new Room { room = Info(), users = players.Select(Player).ToList() });
        }

        CasinoTurnData Turn(Session s, int pot, int amount)
        {
            return new CasinoTurnData { userId = s.account.user.id, pot = pot, bet = amount, slots = Slots(), user = Player(s) };
        }

        public override void Action(Request r, int type)
        {
            Account a = r.session.account;
            if (type == (int)GAME_MESSAGETYPE.GET_PLAYERS)
                r.Reply(0, new UpdatePeerData { type = type, users = players.Select(Player).ToList() });
            else if (type != (int)GameRequestTypesCode_XOCDIA.USER_SET_BET && type != (int)GameRequestTypesCode_XOCDIA.USER_CLEAR_BET)
                base.Action(r, type);
            else if (state != (int)CASINOGameState.BET)
                r.Reply((int)ResultCode.BAD_REQUEST_GAME_STARTED, new BadData { type = type, desc = "not betting now" });
            else if (type == (int)GameRequestTypesCode_XOCDIA.USER_CLEAR_BET)
            {
                Pay(a, bets.Where(b => b.account == a).Sum(b => (long)b.amount));
                bets.RemoveAll(b => b.account == a);
                Broadcast((int)WarpNotifyTypeCode.XOCDIA_NOTIFY_USER_CLEAR_BET, Turn(r.session, 0, 0));
            }
            else
            {
                int pot = r.Int("pot"), amount = r.Int("bet");
                List<int> doors = bets.Where(b => b.account == a).Select(b => b.pot).Distinct().ToList();
                int code = pot < 1 || pot > 6 || amount <= 0 ? (int)ResultCode.BAD_REQUEST
                    : !doors.Contains(pot) && doors.Count >= 3 ? TooManyDoors
                    : Balance(a) < amount ? (int)ResultCode.XOCDIA_MAX_BET : 0;
                if (code != 0)
                {
                    r.Reply(code, new BadData { type = type, desc = "bet refused" });
                    return;
                }
                Pay(a, -amount);
                bets.Add(new Bet { account = a, pot = pot, amount = amount });
                Broadcast((int)WarpNotifyTypeCode.XOCDIA_NOTIFY_USER_SET_BET, Turn(r.session, pot, amount));
            }
        }
    }

    public sealed partial class Server
    {
        void InitCasino()
        {
            roomKinds["XOCDIA"] = (server, lobbyId, lobbyName, bet, chipType) => new CasinoRoom(server, lobbyId, lobbyName, bet, chipType);
            roomKinds["BAUCUA"] = roomKinds["XOCDIA"];
        }
    }
}
