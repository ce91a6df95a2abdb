/*
 * Plays Phom and Mau Binh rounds with player1 in the harness and player2 as a bot that plays by
 * sending room requests itself. The sit, join, ready, stack, cards and count helpers come from
 * CardTableTests. Deal sets up a two-player match on a stacked deck. Cards are written as two
 * numbers joined by '_', as in Hand, Tap, the stack strings and the on-screen names.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    using static CardTableTests;

    /// <summary>
    /// The card table (Game_TLMNDL_V2) for Phom and Mau Binh: player1 plays in the game, the others are bots.
    /// </summary>
    public class PhomMauBinhTests
    {
        /// <summary>
        /// Lobby IDs of the two games, given to Join for the bot.
        /// </summary>
        const int PHOM = 9, MAUBINH = 13;

        static List<CardData> Hand(string cards)
        {
            // Each space-separated token is split on '_' and its two numbers go to CardData in
            // order, so '12_4' becomes CardData(12, 4); a token without '_' throws.
            return cards.Split(' ').Select(c => new CardData(int.Parse(c.Split('_')[0]), int.Parse(c.Split('_')[1]))).ToList();
        }

        static JsonObject Suites(params string[] suites)
        {
            // Builds the SUBMIT_SUITE payload with one card array per chi. DeepClone is needed
            // because a JsonNode that already has a parent cannot be added to another array.
            return new JsonObject { ["suites"] = new JsonArray(suites.Select(s => Cards(s.Split(' '))["cards"].DeepClone()).ToArray()) };
        }

        static IEnumerable<string> ChiInfo()
        {
            // Concatenates the values of chiInfo1, chiInfo2 and chiInfo3 in that order; an empty
            // panel adds nothing.
            return new[] { 1, 2, 3 }.SelectMany(i => Values("Canvas/chiInfo" + i));
        }

        static void Tap(Harness game, params string[] cards)
        {
            foreach (string card in cards) game.Click("hand/" + card);
        }

        /// <summary>
        /// player1 (lobby cell 4 is PHOM, 6 MAUBINH) and player2, a bot, at the table, the deck stacked, the match started.
        /// </summary>
        static Bot Deal(Harness game, int lobbyCell, int lobbyId, string stack)
        {
            // The deck is stacked after both players are seated and ready and before start is
            // clicked, so the deal uses it. The wait ends only when the room has started and
            // player1 holds cards.
            Sit(game, lobbyCell);
            Bot other = Join(game.server, "player2", lobbyId);
            Ready(game, other);
            Stack(game.server, stack);
            game.Click("start_btn");
            game.Until(() => GameUIController.GetRoomData().started && GameUIController.Instance.gameManager.cardsOnHand.Any(), 10f, "the deal");
            return other;
        }

        [Fact]
        public void PhomDealsTenToTheLeaderDrawsTakesLaysDownAttachesAndGoesOut()
        {
            using (Harness game = new Harness())
            using (Bot other = Deal(game, 4, PHOM, "1_1 2_1 3_1 7_1 7_2 7_3 9_3 10_3 13_2 12_4 5_4 6_2 8_4 11_3 4_4 2_2 6_4 13_4 12_1 1_4 7_4 2_3"))
            {
                game.UntilShown("Canvas/playerRight/cards/count: 9");
                game.UntilShown("Canvas/buttons/submit_btn/label: ĐÁNH");
                Assert.Equal(new[] { "ĐÁNH", "HẠ", "GỬI", "XẾP" }, Values("Canvas/buttons"));
                Assert.Equal(10, Values("Canvas/hand").Length);
                Tap(game, "1_1", "2_1");
                game.Click("submit_btn");
                game.UntilShown("Bài đánh ko hợp lệ");
                // Tapping 1_1 and 2_1 again unselects them, so only 12_4 is discarded, as the
                // discards show.
                Tap(game, "1_1", "2_1", "12_4");
                game.Click("submit_btn");
                game.UntilShown("Canvas/playerMe/discards/12_4");
                // Called directly because player1 may not draw right after discarding; the client
                // answers with the can't-draw message.
                GameUIController.Instance.PHOM_bocBtn_Click();
                game.UntilShown("Không thể bốc được");
                other.InRoom((int)GameRequestTypesCode_PHOM.GET_CARD);
                other.InRoom((int)GameRequestTypesCode_PHOM.SUBMIT_TURN, Cards("5_4"));
                game.UntilShown("Canvas/buttons/boc_btn/label: BỐC");
                Assert.Contains("Canvas/playerRight/discards/5_4: <5_4>", PlayerLoop.Show());
                game.Click("an_btn");
                game.UntilShown("Không thể ăn được");
                game.Click("boc_btn");
                game.UntilShown("Canvas/hand/7_4");
                Assert.Equal("Canvas/hand/7_4: <7_4>", PlayerLoop.Show("Canvas/hand").Last());
                game.Click("xep_btn");
                Assert.Equal(new[] { "7_1", "7_2", "7_3", "7_4", "1_1", "2_1", "3_1", "9_3", "10_3", "13_2" }, Values("Canvas/hand").Select(v => v.Trim('<', '>')));
                Tap(game, "13_2");
                game.Click("gui_btn");
                game.UntilShown("Gửi bài không hợp lệ");
                Tap(game, "9_3");
                game.Click("ha_btn");
                game.UntilShown("Phỏm ko hợp lệ");
                // 9_3 and 13_2 are tapped again to unselect them. That leaves 1_1 2_1 3_1 and 7_1
                // 7_2 7_3, laid down as suite1 and suite2, while 7_4 stays in hand.
                Tap(game, "9_3", "13_2", "1_1", "2_1", "3_1", "7_1", "7_2", "7_3");
                game.Click("ha_btn");
                game.UntilShown("Canvas/playerMe/suite2/7_3");
                Assert.Equal(new[] { "<1_1>", "<2_1>", "<3_1>" }, Values("Canvas/playerMe/suite1"));
                Tap(game, "13_2");
                game.Click("submit_btn");
                game.UntilShown("Canvas/playerMe/discards/13_2");
                other.InRoom((int)GameRequestTypesCode_PHOM.GET_CARD);
                other.InRoom((int)GameRequestTypesCode_PHOM.SUBMIT_TURN, Cards("11_3"));
                game.UntilShown("Canvas/buttons/an_btn/label: ĂN");
                // Taking player2's discard 11_3 removes it from that pile and completes 9_3 10_3
                // 11_3 as suite3.
                game.Click("an_btn");
                game.UntilShown("Canvas/hand/11_3");
                Assert.DoesNotContain(PlayerLoop.Show("Canvas/playerRight/discards"), l => l.Contains("11_3"));
                Tap(game, "9_3", "10_3", "11_3");
                game.Click("ha_btn");
                game.UntilShown("Canvas/playerMe/suite3/11_3");
                Tap(game, "7_4");
                game.Click("gui_btn");
                // Sending 7_4 onto the 7s empties the hand and wins the round. Player1 gets +500
                // and player2 -500, so the money shows 50.500 and player2's gold is 49500.
                game.UntilShown("Canvas/playerMe/player/toast/text: Ù");
                game.UntilShown("Canvas/playerMe/player/status: Thắng");
                Assert.Equal(new[] { "<7_1>", "<7_2>", "<7_3>", "<7_4>" }, Values("Canvas/playerMe/suite2"));
                Assert.Contains("Canvas/playerMe/player/chipChange: +500", PlayerLoop.Show());
                Assert.Contains("Canvas/playerRight/player/chipChange: -500", PlayerLoop.Show());
                game.UntilShown("Canvas/playerMe/player/money: 50.500");
                Assert.Equal(49500, Gold(game, "player2"));
            }
        }

        [Fact]
        public void SortCardMarksEachPhomOfTheHandRankFirstInMode0AndSequenceFirstInMode1()
        {
            using (Harness game = new Harness())
            using (Bot other = Deal(game, 4, PHOM, "5_1 5_2 5_3 6_3 7_3 9_1 10_1 11_1 12_1 1_4"))
            {
                PHOM_GameManager phom = (PHOM_GameManager)GameUIController.Instance.gameManager;
                // Here suite is the meld number the sort assigns. Mode 0 takes the three 5s first
                // (1), then 9_1 to 12_1 (2), and leaves 1_4, 6_3 and 7_3 at 0. Mode 1 takes the
                // run first, so 5_3 joins 5_3 6_3 7_3 and 5_1, 5_2 are left at 0.
                Assert.Equal(new[] { "5_1", "5_2", "5_3", "9_1", "10_1", "11_1", "12_1", "1_4", "6_3", "7_3" }, phom.SortCard(0).Select(c => c.ToString()));
                Assert.Equal(new[] { 1, 1, 1, 2, 2, 2, 2, 0, 0, 0 }, phom.SortCard(0).Select(c => (int)c.suite));
                List<CardData> bySequence = phom.SortCard(1);
                Assert.Equal(new[] { "9_1", "10_1", "11_1", "12_1", "5_3", "6_3", "7_3", "1_4", "5_1", "5_2" }, bySequence.Select(c => c.ToString()));
                Assert.Equal(new[] { 1, 1, 1, 1, 2, 2, 2, 0, 0, 0 }, bySequence.Select(c => (int)c.suite));
                // The shown hand follows the last sort, and the sorted list holds the same
                // CardData objects as the hand.
                Assert.Equal(bySequence.Select(c => "<" + c + ">"), Values("Canvas/hand"));
                Assert.Same(phom.cardsOnHand["5_3"].cardData, bySequence[4]);
            }
        }

        [Fact]
        public void AChisKindIsItsPokerHandWithTheAceLowInTheWheel()
        {
            string[] ascending = { "2_1 4_2 6_3 9_4 13_1", "2_1 2_2 6_3 9_4 13_1", "2_1 2_2 6_3 6_4 13_1", "2_1 2_2 2_3 9_4 13_1",
                "1_1 2_2 3_3 4_4 5_1", "9_1 10_2 11_3 12_4 13_1", "2_1 4_1 6_1 9_1 13_1", "2_1 2_2 2_3 9_4 9_1",
                "2_1 2_2 2_3 2_4 13_1", "9_2 10_2 11_2 12_2 13_2" };
            // Kinds rise 1 to 9: high card, pair, two pairs, trips, straight, flush, full house,
            // four of a kind, straight flush. A-2-3-4-5 is a straight like 9-K, and a three-card
            // chi of three aces is SC.
            Assert.Equal(new[] { 1, 2, 3, 4, 5, 5, 6, 7, 8, 9 }, ascending.Select(h => (int)CardLogic.ChiKind(Hand(h))));
            Assert.Equal(MAUBINH_TurnKind.SC, CardLogic.ChiKind(Hand("1_1 1_2 1_3")));
        }

        [Fact]
        public void MauBinhDealsThirteenInThreeChiSwapsSubmitsCancelsComparesEachChiAndSettles()
        {
            using (Harness game = new Harness())
            using (Bot other = Deal(game, 6, MAUBINH, "2_4 5_4 8_4 11_4 13_4 3_1 3_2 9_1 9_2 6_3 1_1 1_2 4_3 10_1 10_2 10_3 12_1 12_2 4_1 5_2 6_1 7_2 8_1 2_1 2_2 7_3"))
            {
                Assert.Equal(new[] { "<2_4>", "<3_1>", "<3_2>", "<4_3>", "<5_4>" }, Values("Canvas/chi1"));
                Assert.Equal(new[] { "<6_3>", "<8_4>", "<9_1>", "<9_2>", "<11_4>" }, Values("Canvas/chi2"));
                Assert.Equal(new[] { "<13_4>", "<1_1>", "<1_2>" }, Values("Canvas/chi3"));
                Assert.Equal(new[] { "XẾP XONG", "ĐỔI CHI" }, Values("Canvas/buttons"));
                // Clicking two cards in turn swaps them: 3_1 with 8_4, 3_2 with 11_4 and 4_3 with
                // 13_4. Chi1 ends as five cards ending in _4.
                foreach (string card in new[] { "3_1", "8_4", "3_2", "11_4", "4_3", "13_4" }) game.Click(card);
                Assert.Equal(new[] { "<2_4>", "<8_4>", "<11_4>", "<13_4>", "<5_4>" }, Values("Canvas/chi1"));
                // ĐỔI CHI swaps chi1 and chi2 and leaves chi3; the second click swaps them back.
                game.Click("doichi_btn");
                Assert.Equal(new[] { "<6_3>", "<3_1>", "<9_1>", "<9_2>", "<3_2>" }, Values("Canvas/chi1"));
                Assert.Equal(new[] { "<4_3>", "<1_1>", "<1_2>" }, Values("Canvas/chi3"));
                game.Click("doichi_btn");
                game.Click("playerRight/player");
                Assert.Null(PlayerLoop.Find("popup_userInfo"));
                game.Click("xepxong_btn");
                game.UntilShown("Canvas/buttons/huyxep_btn/label: HỦY XẾP");
                game.Click("huyxep_btn");
                game.UntilShown("Canvas/buttons/xepxong_btn/label: XẾP XONG");
                // Cancelling a submission sends the bot one CANCEL_SUBMIT_SUITE notification.
                // Calling the cancel handler again with nothing submitted shows the error message.
                Assert.Single(Count(other, WarpNotifyTypeCode.CANCEL_SUBMIT_SUITE, 1));
                GameUIController.Instance.HuyXepBtn_Click();
                game.UntilShown("Có lỗi xảy ra, vui lòng thử lại");
                game.Click("xepxong_btn");
                game.UntilShown("HỦY XẾP");
                // Each chi is compared in turn, going by the chip changes, at 100 a chi. Player1's
                // flush beats a pair (+100), its 9s and 3s lose to 10s and 7s (-100), and its aces
                // beat queens (+100). Player1 nets +100 to 50.100 and player2 ends at 49900.
                other.InRoom((int)GameRequestTypesCode_MAUBINH.SUBMIT_SUITE, Suites("2_1 2_2 4_1 5_2 6_1", "7_2 7_3 8_1 10_1 10_2", "10_3 12_1 12_2"));
                game.UntilShown("Canvas/chiInfo1/text: Chi 1");
                Assert.Equal(new[] { "Chi 1", "Thùng", "Thắng" }, ChiInfo());
                Assert.Contains("Canvas/playerRight/player/toast/text: Đôi", PlayerLoop.Show());
                game.UntilShown("Canvas/chiInfo1/text: Chi 2");
                Assert.Equal(new[] { "Chi 2", "Thú" }, ChiInfo());
                Assert.Contains("Canvas/playerMe/player/chipChange: -100", PlayerLoop.Show());
                game.UntilShown("Canvas/chiInfo1/text: Chi 3");
                game.UntilShown("Canvas/playerMe/player/status: Thắng");
                // After chi 3 the panels clear, the results show and only the start button
                // remains.
                Assert.Empty(PlayerLoop.Show("Canvas/chiInfo1"));
                Assert.Contains("Canvas/playerRight/player/status: Thua", PlayerLoop.Show());
                game.UntilShown("Canvas/playerMe/player/money: 50.100");
                Assert.Equal(49900, Gold(game, "player2"));
                Assert.Equal(new[] { "BẮT ĐẦU" }, Values("Canvas/buttons"));
            }
        }
    }
}
