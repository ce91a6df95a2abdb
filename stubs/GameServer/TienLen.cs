// Part of the game server stand-in: the Tien Len (TLMNDL, TLMNDL_SOLO) and Sam (SAM, SAM_SOLO) tables on
// CardRoom. Tien Len tells of the 3 of spades played last by the winner (DUT_3_BICH) or left in a loser's
// hand (THOI_3_BICH). Sam deals 10 cards; before the first play one player may báo sâm (REQUEST_TURN: they
// lead, and win 20 bets from each other player, or pay the winner 20 bets, instead of the count of cards), and any player
// may decline or take their báo back (CANCEL_TURN); a player down to one card is announced (RED_ALERT).
// Both refuse a play that is no single, same-rank set or straight, or that doesn't beat the board's.
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
    public class TienLenRoom : CardRoom
    {
        public TienLenRoom(Server server, int lobbyId, string lobbyName, int bet, int chipType) : base(server, lobbyId, lobbyName, bet, chipType)
        {
        }

        static bool ThreeOfSpades(CardData c) { return c.card == 3 && c.face == 1; }

        protected override bool Allowed(List<CardData> cards) { return Beats(cards, board, true); }

        /// <summary>
        /// A lead is a single, a pair, three or four of a rank, or a straight of three or more ranks in a row
        /// without a 2; on the board, a play of the same kind and count with a higher top card (ranks 3 up to
        /// A then 2; with bySuit the suit breaks a tie).
        /// </summary>
        public static bool Beats(List<CardData> cards, List<CardData> board, bool bySuit)
        {
            string kind = Kind(cards);
            if (kind == null || board == null) return kind != null;
            return kind == Kind(board) && cards.Count == board.Count && Top(cards, bySuit) > Top(board, bySuit);
        }

        static int Top(List<CardData> cards, bool bySuit) { return cards.Max(c => Rank(c) * 4 + (bySuit ? c.face : 0)); }

        static string Kind(List<CardData> cards)
        {
            List<int> ranks = cards.Select(Rank).OrderBy(x => x).ToList();
            if (ranks.All(x => x == ranks[0])) return cards.Count <= 4 ? "of a rank" : null;
            bool straight = ranks.Count >= 3 && ranks.Last() < 12 && ranks.Distinct().Count() == ranks.Count && ranks.Last() - ranks[0] == ranks.Count - 1;
            return straight ? "straight" : null;
        }

        protected override void Ending(Session winner)
        {
            if (lastPlayer == winner && board.Any(ThreeOfSpades))
                Broadcast((int)WarpNotifyTypeCode.DUT_3_BICH, new TurnData { userId = Id(winner) });
            foreach (Session loser in InMatch.Where(p => p != winner && hands[p].Any(ThreeOfSpades)))
                Broadcast((int)WarpNotifyTypeCode.THOI_3_BICH, new TurnData { loserId = Id(loser), winnerId = Id(winner) });
        }
    }

    public class SamRoom : CardRoom
    {
        public Session bao;
        bool opened;

        public SamRoom(Server server, int lobbyId, string lobbyName, int bet, int chipType) : base(server, lobbyId, lobbyName, bet, chipType)
        {
        }

        public override int HandSize { get { return 10; } }

        protected override void Deal()
        {
            bao = null;
            opened = false;
            base.Deal();
        }

        public override void Action(Request r, int type)
        {
            Session s = r.session;
            if (type == (int)GameRequestTypesCode_SAM.REQUEST_TURN)
            {
                if (!started || opened || !hands.ContainsKey(s) || bao != null) Refuse(r, type, "báo only before the first play, one player");
                else
                {
                    bao = s;
                    Broadcast((int)WarpNotifyTypeCode.REQUEST_TURN, new TurnData { userId = Id(s) });
                    SetTurn(s);
                }
            }
            else if (type == (int)GameRequestTypesCode_SAM.CANCEL_TURN)
            {
                if (!started || opened || !hands.ContainsKey(s)) Refuse(r, type, "only before the first play");
                else
                {
                    if (bao == s) bao = null;
                    Broadcast((int)WarpNotifyTypeCode.CANCEL_TURN, new TurnData { userId = Id(s) });
                }
            }
            else base.Action(r, type);
        }

        protected override bool Allowed(List<CardData> cards) { return TienLenRoom.Beats(cards, board, false); }

        protected override void Play(Session s, List<CardData> cards)
        {
            opened = true;
            base.Play(s, cards);
            if (hands.ContainsKey(s) && hands[s].Count == 1)
                Broadcast((int)WarpNotifyTypeCode.RED_ALERT, new TurnData { userId = Id(s) });
        }

        protected override long Loss(Session loser, Session winner)
        {
            return bao != null && (bao == winner || bao == loser) ? 20L * bet : base.Loss(loser, winner);
        }
    }
}
