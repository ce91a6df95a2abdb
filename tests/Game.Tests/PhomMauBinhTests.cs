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
        const int PHOM = 9, MAUBINH = 13;

        static List<CardData> Hand(string cards)
        {
            return cards.Split(' ').Select(c => new CardData(int.Parse(c.Split('_')[0]), int.Parse(c.Split('_')[1]))).ToList();
        }

        static JsonObject Suites(params string[] suites)
        {
            return new JsonObject { ["suites"] = new JsonArray(suites.Select(s => Cards(s.Split(' '))["cards"].DeepClone()).ToArray()) };
        }

        static Bot.Frame Refused(Bot bot, int type, JsonObject json = null)
        {
            json = json ?? new JsonObject();
            json["type"] = type;
            Bot.Frame answer = bot.Request((int)WarpRequestTypeCode.UPDATE_PEERS, json);
            Assert.Equal((int)ResultCode.BAD_REQUEST, answer.result);
            return answer;
        }

        static IEnumerable<string> ChiInfo()
        {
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
            Sit(game, lobbyCell);
            Bot other = Join(game.server, "player2", lobbyId);
            Ready(game, other);
            Stack(game.server, stack);
            game.Click("start_btn");
            game.Until(() => GameUIController.GetRoomData().started && GameUIController.Instance.gameManager.cardsOnHand.Any(), 10f, "the deal");
            return other;
        }

        /// <summary>
        /// player1 (the owner), player2 and player3, bots, at the table, the deck stacked, the match started;
        /// the server stops them with the harness.
        /// </summary>
        static Bot[] Three(Harness game, int lobbyId, string stack)
        {
            Bot[] bots = new[] { "player1", "player2", "player3" }.Select(n => Join(game.server, n, lobbyId)).ToArray();
            bots[1].InRoom((int)WarpRequestTypeCode.SET_READY);
            bots[2].InRoom((int)WarpRequestTypeCode.SET_READY);
            Count(bots[0], WarpNotifyTypeCode.SET_READY, 2);
            Stack(game.server, stack);
            bots[0].InRoom((int)WarpRequestTypeCode.START_MATCH);
            return bots;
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
                Tap(game, "1_1", "2_1", "12_4");
                game.Click("submit_btn");
                game.UntilShown("Canvas/playerMe/discards/12_4");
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
                game.Click("an_btn");
                game.UntilShown("Canvas/hand/11_3");
                Assert.DoesNotContain(PlayerLoop.Show("Canvas/playerRight/discards"), l => l.Contains("11_3"));
                Tap(game, "9_3", "10_3", "11_3");
                game.Click("ha_btn");
                game.UntilShown("Canvas/playerMe/suite3/11_3");
                Tap(game, "7_4");
                game.Click("gui_btn");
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
        public void PhomRefusesMovesOutOfTurnOrOrderAndPilesOutRankingHandsByPointsWithMomLast()
        {
            using (Harness game = new Harness(seed: s => s.NewAccount("player3", "123456")))
            {
                Bot[] bots = Three(game, PHOM, "1_1 1_2 1_3 2_1 2_2 3_3 4_4 5_1 6_2 13_4 8_1 9_1 10_1 3_1 5_2 7_3 9_4 11_4 12_3 4_1 6_1 8_2 10_2 12_1 13_1 3_2 5_3 7_4");
                Bot a = bots[0], b = bots[1], c = bots[2];
                Assert.Equal(new[] { 10, 9, 9 }, Count(c, WarpNotifyTypeCode.CARDS_CHANGE, 3).Select(f => (int)f.data["remainCardCount"]));
                Assert.Equal((int)GAME_MESSAGETYPE.PHOM_NOT_VALID_SEQUENCE, (int)Refused(b, (int)GameRequestTypesCode_PHOM.GET_CARD).data["type"]);
                Assert.Equal((int)GAME_MESSAGETYPE.PHOM_INVALID_SUITE, (int)Refused(a, (int)GameRequestTypesCode_PHOM.SUBMIT_SUITE, Suites("2_1 3_3 4_4")).data["type"]);
                Assert.Equal((int)GAME_MESSAGETYPE.CARDS, (int)Refused(a, (int)GameRequestTypesCode_PHOM.SUBMIT_TURN, Cards("2_1", "13_4")).data["type"]);
                a.InRoom((int)GameRequestTypesCode_PHOM.SUBMIT_SUITE, Suites("1_1 1_2 1_3"));
                a.InRoom((int)GameRequestTypesCode_PHOM.SUBMIT_TURN, Cards("13_4"));
                Count(b, WarpNotifyTypeCode.SET_KEY_TURN, 1);
                Assert.Equal((int)GAME_MESSAGETYPE.PHOM_NOT_VALID_SUITE, (int)Refused(b, (int)GameRequestTypesCode_PHOM.TAKE_CARD).data["type"]);
                Assert.Equal((int)GAME_MESSAGETYPE.CARDS, (int)Refused(b, (int)GameRequestTypesCode_PHOM.SUBMIT_TURN, Cards("3_1")).data["type"]);
                Bot[] order = { b, c, a };
                for (int i = 0; i < 11; i++)
                {
                    Bot p = order[i % 3];
                    Count(p, WarpNotifyTypeCode.SET_KEY_TURN, i + 1);
                    p.InRoom((int)GameRequestTypesCode_PHOM.GET_CARD);
                    JsonNode drawn = Count(p, WarpNotifyTypeCode.USER_GET_CARD, i / 3 + 1).Last().data["cards"][0];
                    if (i == 0) p.InRoom((int)GameRequestTypesCode_PHOM.SUBMIT_SUITE, Suites("8_1 9_1 10_1"));
                    p.InRoom((int)GameRequestTypesCode_PHOM.SUBMIT_TURN, Cards(drawn["card"] + "_" + drawn["face"]));
                }
                JsonNode end = Count(c, WarpNotifyTypeCode.END_MATCH, 1)[0].data;
                Assert.Equal(new[] { a.userId, b.userId, c.userId }, c.Notifications((int)WarpNotifyTypeCode.SET_SUBMIT_SUITE).Select(f => (int)f.data["userId"]));
                Assert.Equal(new[] { 22, 47, 68 }, c.Notifications((int)WarpNotifyTypeCode.SHOW_HAND).Select(f => (int)f.data["point"]));
                Assert.Equal(a.userId, (int)end["winnerId"]);
                Assert.Equal(new[] { 500, -100, -400 }, end["results"].AsArray().Select(r => (int)r["chipChange"]));
            }
        }

        [Fact]
        public void SortCardMarksEachPhomOfTheHandRankFirstInMode0AndSequenceFirstInMode1()
        {
            using (Harness game = new Harness())
            using (Bot other = Deal(game, 4, PHOM, "5_1 5_2 5_3 6_3 7_3 9_1 10_1 11_1 12_1 1_4"))
            {
                PHOM_GameManager phom = (PHOM_GameManager)GameUIController.Instance.gameManager;
                Assert.Equal(new[] { "5_1", "5_2", "5_3", "9_1", "10_1", "11_1", "12_1", "1_4", "6_3", "7_3" }, phom.SortCard(0).Select(c => c.ToString()));
                Assert.Equal(new[] { 1, 1, 1, 2, 2, 2, 2, 0, 0, 0 }, phom.SortCard(0).Select(c => (int)c.suite));
                List<CardData> bySequence = phom.SortCard(1);
                Assert.Equal(new[] { "9_1", "10_1", "11_1", "12_1", "5_3", "6_3", "7_3", "1_4", "5_1", "5_2" }, bySequence.Select(c => c.ToString()));
                Assert.Equal(new[] { 1, 1, 1, 1, 2, 2, 2, 0, 0, 0 }, bySequence.Select(c => (int)c.suite));
                Assert.Equal(bySequence.Select(c => "<" + c + ">"), Values("Canvas/hand"));
                Assert.Same(phom.cardsOnHand["5_3"].cardData, bySequence[4]);
            }
        }

        [Fact]
        public void ChiRankByKindThenByTheRanksOfTheirGroupsAceHighButLowInTheWheel()
        {
            string[] ascending = { "2_1 4_2 6_3 9_4 13_1", "2_1 2_2 6_3 9_4 13_1", "2_1 2_2 6_3 6_4 13_1", "2_1 2_2 2_3 9_4 13_1",
                "1_1 2_2 3_3 4_4 5_1", "9_1 10_2 11_3 12_4 13_1", "2_1 4_1 6_1 9_1 13_1", "2_1 2_2 2_3 9_4 9_1",
                "2_1 2_2 2_3 2_4 13_1", "9_2 10_2 11_2 12_2 13_2" };
            Assert.Equal(new[] { 1, 2, 3, 4, 5, 5, 6, 7, 8, 9 }, ascending.Select(h => (int)CardLogic.ChiKind(Hand(h))));
            for (int i = 1; i < ascending.Length; i++)
            {
                Assert.True(CardLogic.CompareChi(Hand(ascending[i]), Hand(ascending[i - 1])) > 0, ascending[i]);
                Assert.True(CardLogic.CompareChi(Hand(ascending[i - 1]), Hand(ascending[i])) < 0, ascending[i]);
            }
            Assert.True(CardLogic.CompareChi(Hand("1_1 1_2 3_3 4_4 5_1"), Hand("13_1 13_2 12_3 11_4 10_1")) > 0);
            Assert.True(CardLogic.CompareChi(Hand("5_1 5_2 13_3 4_4 3_1"), Hand("5_3 5_4 12_3 11_4 10_1")) > 0);
            Assert.True(CardLogic.CompareChi(Hand("10_1 11_2 12_3 13_4 1_1"), Hand("9_1 10_2 11_3 12_4 13_1")) > 0);
            Assert.Equal(0, CardLogic.CompareChi(Hand("4_1 4_2 9_3"), Hand("4_3 4_4 9_1")));
            Assert.Equal(MAUBINH_TurnKind.SC, CardLogic.ChiKind(Hand("1_1 1_2 1_3")));
            Assert.True(CardLogic.CompareChi(Hand("2_1 2_2 3_3"), Hand("1_1 13_2 12_3")) > 0);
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
                foreach (string card in new[] { "3_1", "8_4", "3_2", "11_4", "4_3", "13_4" }) game.Click(card);
                Assert.Equal(new[] { "<2_4>", "<8_4>", "<11_4>", "<13_4>", "<5_4>" }, Values("Canvas/chi1"));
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
                Assert.Single(Count(other, WarpNotifyTypeCode.CANCEL_SUBMIT_SUITE, 1));
                game.Click("xepxong_btn");
                game.UntilShown("HỦY XẾP");
                other.InRoom((int)GameRequestTypesCode_MAUBINH.SUBMIT_SUITE, Suites("2_1 2_2 4_1 5_2 6_1", "7_2 7_3 8_1 10_1 10_2", "10_3 12_1 12_2"));
                game.UntilShown("Canvas/chiInfo1/text: Chi 1");
                Assert.Equal(new[] { "Chi 1", "Thùng", "Thắng" }, ChiInfo());
                Assert.Contains("Canvas/playerRight/player/toast/text: Đôi", PlayerLoop.Show());
                game.UntilShown("Canvas/chiInfo1/text: Chi 2");
                Assert.Equal(new[] { "Chi 2", "Thú" }, ChiInfo());
                Assert.Contains("Canvas/playerMe/player/chipChange: -100", PlayerLoop.Show());
                game.UntilShown("Canvas/chiInfo1/text: Chi 3");
                game.UntilShown("Canvas/playerMe/player/status: Thắng");
                Assert.Empty(PlayerLoop.Show("Canvas/chiInfo1"));
                Assert.Contains("Canvas/playerRight/player/status: Thua", PlayerLoop.Show());
                game.UntilShown("Canvas/playerMe/player/money: 50.100");
                Assert.Equal(49900, Gold(game, "player2"));
                Assert.Equal(new[] { "BẮT ĐẦU" }, Values("Canvas/buttons"));
            }
        }

        [Fact]
        public void MauBinhRefusesChiNotOfTheHandOrNotFiveFiveThreeKeepsTheDealtChiWhenTimeRunsOutAndSettlesEveryPair()
        {
            using (Harness game = new Harness(seed: s => { s.NewAccount("player3", "123456"); s.data["cardRooms"]["turnSeconds"] = 5.0; }))
            {
                Bot[] bots = Three(game, MAUBINH, "2_1 3_2 4_3 5_4 7_1 9_1 9_2 11_3 12_4 13_1 8_2 8_3 10_4 " +
                    "1_1 1_2 1_3 1_4 2_2 13_2 13_3 13_4 6_1 6_2 12_1 12_2 12_3 3_1 4_1 5_1 6_3 8_1 7_2 7_3 9_3 9_4 10_1 11_1 11_2 3_3");
                Bot a = bots[0], b = bots[1], c = bots[2];
                Count(a, WarpNotifyTypeCode.START_MATCH, 1);
                Refused(a, (int)GameRequestTypesCode_MAUBINH.SUBMIT_SUITE, Suites("2_1 3_2 4_3 5_4 7_1", "9_1 9_2 11_3 12_4 13_1 8_2", "8_3 10_4"));
                Refused(a, (int)GameRequestTypesCode_MAUBINH.SUBMIT_SUITE, Suites("2_1 3_2 4_3 5_4 7_1", "9_1 9_2 11_3 12_4 13_1", "8_3 10_4 1_1"));
                Refused(a, (int)GameRequestTypesCode_MAUBINH.CANCEL_SUBMIT_SUITE);
                b.InRoom((int)GameRequestTypesCode_MAUBINH.SUBMIT_SUITE, Suites("1_1 1_2 1_3 1_4 2_2", "13_2 13_3 13_4 6_1 6_2", "12_1 12_2 12_3"));
                c.InRoom((int)GameRequestTypesCode_MAUBINH.SUBMIT_SUITE, Suites("3_1 4_1 5_1 6_3 7_2", "9_3 9_4 11_1 11_2 3_3", "8_1 7_3 10_1"));
                Count(a, WarpNotifyTypeCode.USER_SUBMIT_SUITE, 2);
                Assert.Empty(a.Notifications((int)WarpNotifyTypeCode.COMPARE_CHI));
                game.server.Tick(11);
                for (int i = 0; i < 3; i++) game.server.Tick(2);
                JsonNode[] chis = Count(a, WarpNotifyTypeCode.COMPARE_CHI, 3).Select(f => f.data).ToArray();
                Assert.Equal(new[] { 1, 2, 3 }, chis.Select(x => (int)x["chi"]));
                Assert.Equal(new[] { -200, 200, 0 }, chis[0]["results"].AsArray().Select(r => (int)r["chipChange"]));
                Assert.Equal(new[] { "9_1", "9_2", "11_3", "12_4", "13_1" }, chis[1]["results"][0]["cards"].AsArray().Select(x => x["card"] + "_" + x["face"]));
                Assert.Equal(new[] { -200, 200, 0 }, chis[1]["results"].AsArray().Select(r => (int)r["chipChange"]));
                Assert.Equal(new[] { 0, 200, -200 }, chis[2]["results"].AsArray().Select(r => (int)r["chipChange"]));
                JsonNode end = Count(a, WarpNotifyTypeCode.END_MATCH, 1)[0].data;
                Assert.Equal(b.userId, (int)end["winnerId"]);
                Assert.Equal(new[] { 600, -400, -200 }, end["results"].AsArray().Select(r => (int)r["chipChange"]));
                Assert.Equal(50600, Gold(game, "player2"));
            }
        }
    }
}
