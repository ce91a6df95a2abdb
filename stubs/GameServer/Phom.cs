// Part of the game server stand-in: the Phom table (PHOM, PHOM_SOLO) on CardRoom. The owner is dealt 10 cards
// and leads by discarding, the others 9; the pile keeps what four rounds need. Each later turn starts with
// its key move (SET_KEY_TURN, then CANCEL_KEY_TURN): drawing from the pile (GET_CARD, the card told to the
// drawer alone) or taking the previous player's discard when it makes a phỏm with the hand (TAKE_CARD). Then
// the player may lay down phỏm (SUBMIT_SUITE: three or more of a rank, or three or more in sequence in one
// suit), attach cards to a phỏm on the table that then is four of a kind or a straight flush
// (ATTACH_CARD_TO_SUITE), and discards one card (SUBMIT_TURN). Counts of cards held go out in CARDS_CHANGE; a
// draw leaving fewer cards in the pile than players is the player's last, to lay down (SET_SUBMIT_SUITE). A
// player left with no cards goes out (U_K) and takes 5 bets from each other player; else the match ends with
// the last discard once the pile is empty: each hand's points (the ranks of the cards not laid down,
// SHOW_HAND) rank the players, the fewest first, and the second pays 1 bet, the third 2, the fourth 3, and a
// player who laid no phỏm (móm) 4.
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
    public class PhomRoom : CardRoom
    {
        readonly Dictionary<Session, List<List<CardData>>> laid = new Dictionary<Session, List<List<CardData>>>();
        CardData discard;
        bool drawing, wentOut;

        public PhomRoom(Server server, int lobbyId, string lobbyName, int bet, int chipType) : base(server, lobbyId, lobbyName, bet, chipType)
        {
        }

        protected override int Dealt(Session p) { return p == owner ? 10 : 9; }

        /// <summary>
        /// A phỏm: three or more of a rank, or three or more in sequence in one suit (the ace lowest).
        /// </summary>
        public static bool IsPhom(CardData[] cards)
        {
            return cards.Length >= 3 && (cards.All(c => c.card == cards[0].card) || CardLogic.IsThungPhaSanh(cards));
        }

        protected override Session WhiteWinner() { return null; }

        protected override void Begin()
        {
            laid.Clear();
            foreach (Session p in InMatch) laid[p] = new List<List<CardData>>();
            pile = pile.Take(4 * InMatch.Count - 1).ToList();
            discard = null;
            drawing = wentOut = false;
            base.Begin();
            foreach (Session p in InMatch) Counted(p);
        }

        int Points(Session p) { return hands[p].Sum(c => c.card); }

        bool Held(Session s, List<CardData> cards)
        {
            return cards.All(c => hands[s].Any(h => Same(h, c))) && cards.Select(c => c.ToString()).Distinct().Count() == cards.Count;
        }

        void Counted(Session s)
        {
            Broadcast((int)WarpNotifyTypeCode.CARDS_CHANGE, new TurnData { userId = Id(s), remainCardCount = hands[s].Count });
        }

        public override void Action(Request r, int type)
        {
            Session s = r.session;
            bool playing = started && turn == s && !drawing;
            if (type == (int)GameRequestTypesCode_PHOM.GET_CARD)
            {
                if (!started || turn != s || !drawing) Refuse(r, (int)GAME_MESSAGETYPE.PHOM_NOT_VALID_SEQUENCE, "not the player's draw");
                else Draw(s);
            }
            else if (type == (int)GameRequestTypesCode_PHOM.TAKE_CARD)
            {
                if (!started || turn != s || !drawing || discard == null) Refuse(r, (int)GAME_MESSAGETYPE.PHOM_NOT_ENOUGH_CARD, "nothing to take");
                else if (!new[] { true, false }.Any(sets => CardLogic.Phoms(hands[s].Concat(new[] { discard }).ToList(), sets).Any(p => p.Contains(discard))))
                    Refuse(r, (int)GAME_MESSAGETYPE.PHOM_NOT_VALID_SUITE, "the card makes no phỏm with the hand");
                else
                {
                    hands[s].Add(discard);
                    Broadcast((int)WarpNotifyTypeCode.USER_TAKE_CARD, new PHOM_TurnData { userId = Id(s), cards = new List<CardData> { discard } });
                    Drawn(s);
                }
            }
            else if (type == (int)GameRequestTypesCode_PHOM.SUBMIT_TURN && (!playing || !(r.data["cards"] is JsonArray) || r.data["cards"].AsArray().Count != 1))
                Refuse(r, (int)GAME_MESSAGETYPE.CARDS, "one card, after the draw");
            else if (type == (int)GameRequestTypesCode_PHOM.SUBMIT_SUITE)
            {
                List<List<CardData>> suites = r.data["suites"] == null ? new List<List<CardData>>() : Server.Read<List<List<CardData>>>(r.data["suites"]);
                if (!playing || suites.Count == 0 || !Held(s, suites.SelectMany(x => x).ToList()) || suites.Any(x => !IsPhom(x.ToArray())))
                    Refuse(r, (int)GAME_MESSAGETYPE.PHOM_INVALID_SUITE, "not phỏm of the player's cards");
                else
                {
                    laid[s].AddRange(suites);
                    hands[s].RemoveAll(h => suites.Any(x => x.Any(c => Same(c, h))));
                    Broadcast((int)WarpNotifyTypeCode.USER_SUBMIT_SUITE, new PHOM_TurnData { userId = Id(s), suites = suites });
                    Counted(s);
                    if (hands[s].Count == 0) GoOut(s);
                }
            }
            else if (type == (int)GameRequestTypesCode_PHOM.ATTACH_CARD_TO_SUITE)
            {
                List<CardData> cards = r.data["cards"] == null ? new List<CardData>() : Server.Read<List<CardData>>(r.data["cards"]);
                List<CardData> target = r.data["suite"] == null || r.data["suite"]["cards"] == null ? new List<CardData>() : Server.Read<List<CardData>>(r.data["suite"]["cards"]);
                List<CardData> onTable = laid.Values.SelectMany(x => x).FirstOrDefault(x => x.Count == target.Count && x.All(c => target.Any(t => Same(t, c))));
                CardData[] joined = onTable == null ? null : onTable.Concat(cards).ToArray();
                if (!playing || cards.Count == 0 || !Held(s, cards) || onTable == null || !(CardLogic.IsTuQuy(joined) || CardLogic.IsThungPhaSanh(joined)))
                    Refuse(r, (int)GAME_MESSAGETYPE.PHOM_NOT_SAME_COLOR, "the cards make no four of a kind or straight flush with that phỏm");
                else
                {
                    Session owner = laid.First(x => x.Value.Contains(onTable)).Key;
                    Broadcast((int)WarpNotifyTypeCode.ATTACH_CARD_TO_SUITE, new PHOM_TurnData { userId = Id(s), cards = cards, suite = new PHOM_SuiteData { userId = Id(owner), cards = onTable.ToList() } });
                    onTable.AddRange(cards);
                    hands[s].RemoveAll(h => cards.Any(c => Same(c, h)));
                    Counted(s);
                    if (hands[s].Count == 0) GoOut(s);
                }
            }
            else base.Action(r, type);
        }

        void Draw(Session s)
        {
            CardData card = pile[0];
            pile.RemoveAt(0);
            hands[s].Add(card);
            s.Notify(WarpNotifyTypeCode.USER_GET_CARD, new PHOM_TurnData { userId = Id(s), cards = new List<CardData> { card } });
            Drawn(s);
        }

        /// <summary>
        /// The key move is made: the discard can no longer be taken.
        /// </summary>
        void Drawn(Session s)
        {
            drawing = false;
            discard = null;
            Broadcast((int)WarpNotifyTypeCode.CANCEL_KEY_TURN, new TurnData { userId = Id(s) });
            Counted(s);
            if (pile.Count < InMatch.Count) Broadcast((int)WarpNotifyTypeCode.SET_SUBMIT_SUITE, new TurnData { userId = Id(s) });
        }

        protected override void Play(Session s, List<CardData> cards)
        {
            hands[s].RemoveAll(h => Same(h, cards[0]));
            discard = cards[0];
            Broadcast((int)WarpNotifyTypeCode.SUBMIT_TURN, new TurnData { userId = Id(s), cards = cards, remainCardCount = hands[s].Count });
            if (hands[s].Count == 0) GoOut(s);
            else if (pile.Count == 0) End(Ranked()[0]);
            else
            {
                NextTurn();
                drawing = true;
                Broadcast((int)WarpNotifyTypeCode.SET_KEY_TURN, new TurnData { userId = Id(turn) });
            }
        }

        void GoOut(Session s)
        {
            wentOut = true;
            Broadcast((int)WarpNotifyTypeCode.U_K, new TurnData { userId = Id(s) });
            End(s);
        }

        List<Session> Ranked()
        {
            return InMatch.OrderBy(p => laid[p].Count == 0).ThenBy(Points).ThenBy(p => seats[p]).ToList();
        }

        /// <summary>
        /// A turn that runs out draws if it must, then discards the highest card.
        /// </summary>
        public override void Tick(double now)
        {
            if (!started || turn == null || now < turnEnds) return;
            if (drawing) Draw(turn);
            Play(turn, hands[turn].OrderByDescending(c => c.card).Take(1).ToList());
        }

        protected override void Ending(Session winner)
        {
            if (!wentOut)
                foreach (Session p in InMatch)
                    Broadcast((int)WarpNotifyTypeCode.SHOW_HAND, new TurnData { userId = Id(p), cards = hands[p], point = Points(p) });
        }

        protected override long Loss(Session loser, Session winner)
        {
            if (wentOut) return 5L * bet;
            if (winner == null || laid[loser].Count == 0) return 4L * bet;
            return bet * (long)Ranked().IndexOf(loser);
        }
    }
}
