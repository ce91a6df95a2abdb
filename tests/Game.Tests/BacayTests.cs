/*
 * Drives the Ba Cay, Ba Cay Ga and Lieng tables through the Harness, with player2 as a Bot sending
 * raw frames to the same server. Sit, Join, Stack, Count, Values and Gold come from CardTableTests
 * through the static using. Deal fixes the needed order: seat player1 first so the bot shows on
 * playerRight, ready the bot, stack the deck, then start. SetGold changes player1's balance on the
 * server. Each test reads the screen through PlayerLoop.Show lines and checks money through bot
 * notifications and the server's accounts.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    using static CardTableTests;

    /// <summary>
    /// The Ba Cay, Ba Cay Ga and Lieng table (Game_BACAY_V2): player1 plays in the game, player2 is a bot.
    /// </summary>
    public class BacayTests
    {
        const int LIENG = 15, BACAY = 11, BACAY_GA = 17;

        /// <summary>
        /// player1 at the table (lobbyCell 7 is LIENG, 8 BACAY, 9 BACAY_GA) with player2 ready, the next
        /// deal stacked (three cards a player in seat order), and the match player1 (the owner) started.
        /// </summary>
        static Bot Deal(Harness game, int lobbyCell, int lobbyId, string stack, string shown)
        {
            Sit(game, lobbyCell);
            Bot other = Join(game.server, "player2", lobbyId);
            // Start is refused while another player is not ready, so the bot's ready status must
            // reach the screen before the click.
            other.InRoom((int)WarpRequestTypeCode.SET_READY);
            game.UntilShown("Canvas/playerRight/player/status: Sẵn sàng");
            // Stack looks up the server's single room, so it can only run once both players are
            // seated.
            Stack(game.server, stack);
            game.Click("start_btn");
            game.UntilShown(shown);
            return other;
        }

        static void SetGold(Harness game, int gold)
        {
            // Changes the server's account under the server's own lock, so later bet and raise
            // checks on the server see the new amount; the client's copy is not touched here.
            lock (game.server.sync) game.server.FindAccount(a => a.user.userName == "player1").user.gold = gold;
        }

        [Fact]
        public void BaCayTheOthersBetsShowOnTheirSeatsLatBaiShowsTheCardsAndEachHandIsPaidAgainstTheDealerAtItsBet()
        {
            using (Harness game = new Harness())
            {
                // Alone at the table, player1 is the owner and gets no bet slider.
                Sit(game, 8);
                Assert.Empty(PlayerLoop.Show("Canvas/betSlider"));
                using (Bot other = Join(game.server, "player2", BACAY))
                {
                    // A joining player shows the room bet of 100 until it sets its own.
                    game.UntilShown("Canvas/playerRight/betBox/bet: 100");
                    other.InRoom((int)GameRequestTypesCode_BACAY.USER_SET_BET, new JsonObject { ["bet"] = 300 });
                    game.UntilShown("Canvas/playerRight/betBox/bet: 300");
                    other.InRoom((int)WarpRequestTypeCode.SET_READY);
                    game.UntilShown("Canvas/playerRight/player/status: Sẵn sàng");
                    // Three cards each in seat order: player1 gets 1_1 2_1 3_1 and player2 gets
                    // 10_2 12_2 4_4.
                    Stack(game.server, "1_1 2_1 3_1 10_2 12_2 4_4");
                    game.Click("start_btn");
                    game.UntilShown("Canvas/buttons/BACAY_submit_btn/label: LẬT BÀI");
                    // player1's own three cards are face up as soon as they are dealt.
                    Assert.Equal(new[] { "<1_1>", "<2_1>", "<3_1>" }, Values("Canvas/hand"));
                    other.InRoom((int)GameRequestTypesCode_BACAY.SUBMIT_TURN);
                    game.UntilShown("Canvas/playerRight/12_2: <12_2>");
                    // Counting card lines shows that all three of the bot's cards were turned, not
                    // only the one waited for.
                    Assert.Equal(3, PlayerLoop.Show("Canvas/playerRight").Count(l => Regex.IsMatch(l, @"^Canvas/playerRight/\d+_\d: <")));
                    game.Click("BACAY_submit_btn");
                    game.UntilShown("Canvas/playerMe/player/status: Thắng");
                    Assert.Empty(PlayerLoop.Show("Canvas/buttons/BACAY_submit_btn"));
                    // The bot's first SUBMIT_TURN is its own flip, so the second one is player1's
                    // and carries player1's three cards.
                    Assert.Equal(3, Count(other, WarpNotifyTypeCode.SUBMIT_TURN, 2)[1].data["cards"].AsArray().Count);
                    // Payment is at the bot's own bet of 300, not the room's 100: player1 goes
                    // from 50.000 to 50.300 and player2 from 50000 to 49700.
                    Assert.Contains("Canvas/playerRight/player/chipChange: -300", PlayerLoop.Show());
                    game.UntilShown("Canvas/playerMe/player/money: 50.300");
                    Assert.Equal(49700, Gold(game, "player2"));
                }
            }
        }

        [Fact]
        public void TheSlidersBetGoesASecondAfterItStopsAndOneTheServerRefusesPutsTheSliderBack()
        {
            using (Harness game = new Harness())
            using (Bot dealer = Join(game.server, "player2", BACAY))
            {
                // The bot joined first and owns the room, so player1 is the one with a slider.
                Sit(game, 8);
                // A balance of 500 covers the bet of 300 but not the 1000 typed later.
                SetGold(game, 500);
                // Two slider moves within a second send only the last value, so the dealer gets
                // one set-bet notification, for 300, and none for 200.
                game.Type("betSlider", "2");
                game.Type("betSlider", "3");
                // The slider counts in hundreds: 3 shows as 300 and 10 as 1.000.
                Assert.Contains("Canvas/betSlider/betValue: 300", PlayerLoop.Show());
                game.Until(() => BacayUIController.Instance.currentBet == 300, 5f, "the bet");
                Assert.Single(dealer.Notifications((int)WarpNotifyTypeCode.XOCDIA_NOTIFY_USER_SET_BET));
                Assert.Equal(300, (int)dealer.Notifications((int)WarpNotifyTypeCode.XOCDIA_NOTIFY_USER_SET_BET)[0].data["bet"]);
                game.Type("betSlider", "10");
                // 1000 is over the 500 balance; the refusal message appears while the slider still
                // shows 1.000.
                game.UntilShown("Không đủ tiền");
                Assert.Equal("1.000", Values("Canvas/betSlider").Single());
                // Only after 11 seconds of game time is the slider back at 3, the last bet the
                // server took.
                game.Run(11f);
                Assert.Equal(3f, BacayUIController.Instance.sliderBet.value);
                Assert.Equal("300", Values("Canvas/betSlider").Single());
            }
        }

        [Fact]
        public void BaCayGaEachPutsTheRoomBetInTheChickenPotAndTheBestHandTakesIt()
        {
            // Each player puts the room bet of 100 into the chicken pot, so the deal is done once
            // the pot shows 200.
            using (Harness game = new Harness())
            using (Bot other = Deal(game, 9, BACAY_GA, "1_1 2_1 3_1 11_1 12_2 13_3", "Canvas/pot/money: 200"))
            {
                Assert.Equal(200, (int)other.Wait(f => f.notify && f.code == (int)WarpNotifyTypeCode.NOTIFY_ON_CHICKEN_BET).data["pot"]);
                // Ba Cay Ga has no personal bet, so there is no slider, and the chips show on the
                // table instead.
                Assert.Empty(PlayerLoop.Show("Canvas/betSlider"));
                Assert.NotNull(PlayerLoop.Find("Canvas/tableCoin"));
                other.InRoom((int)GameRequestTypesCode_BACAY.SUBMIT_TURN);
                game.UntilShown("Canvas/playerRight/11_1: <11_1>");
                game.Click("BACAY_submit_btn");
                // player2's 11_1 12_2 13_3 beats player1's 1_1 2_1 3_1, so the bot takes the pot.
                game.UntilShown("Canvas/playerRight/player/status: Thắng");
                // player1 ends 200 down, at 49.800, and the pot shows 0 once it is paid out.
                Assert.Contains("Canvas/playerMe/player/chipChange: -200", PlayerLoop.Show());
                Assert.Contains("Canvas/pot/money: 0", PlayerLoop.Show());
                game.UntilShown("Canvas/playerMe/player/money: 49.800");
            }
        }

        [Fact]
        public void LiengPlayersRaiseAndCallInTurnThePotIsGatheredEachRoundAndTheBestHandTakesIt()
        {
            // player1 holds 1_1 1_2 1_3 against player2's 2_1 3_2 4_3; the deal counts as done
            // once the raise button shows its label.
            using (Harness game = new Harness())
            using (Bot other = Deal(game, 7, LIENG, "1_1 1_2 1_3 2_1 3_2 4_3", "Canvas/buttons/LIENG_raise_btn/label: TỐ"))
            {
                // Each player's 100 goes into the pot at the start, which gives 200.
                game.UntilShown("Canvas/pot/money: 200");
                Assert.Equal(new[] { "TỐ", "THEO", "ÚP BỎ" }, Values("Canvas/buttons"));
                // Slider 3 raises by 300, which stays in player1's bet box until the round is
                // gathered.
                game.Type("betSlider", "3");
                game.Click("LIENG_raise_btn");
                game.UntilShown("Canvas/playerMe/betBox/bet: 300");
                Assert.Equal(300, (int)other.Wait(f => f.notify && f.code == (int)WarpNotifyTypeCode.NOTIFY_USER_RAISE).data["bet"]);
                // While the bot has the turn, player1 has neither buttons nor a slider.
                game.Until(() => !PlayerLoop.Show("Canvas/buttons").Any(), 5f, "the other's turn");
                Assert.Empty(PlayerLoop.Show("Canvas/betSlider"));
                other.InRoom((int)GameRequestTypesCode_LIENG.USER_CALL);
                // The bot's call ends the round: 200 + 300 + 300 = 800 moves into the pot and
                // player1's bet box empties.
                game.UntilShown("Canvas/pot/money: 800");
                Assert.Empty(PlayerLoop.Show("Canvas/playerMe/betBox"));
                // In the next round player1 has the call button, and a call from each player ends
                // the hand.
                game.UntilShown("Canvas/buttons/LIENG_call_btn/label: THEO");
                game.Click("LIENG_call_btn");
                game.UntilShown("Canvas/playerMe/player/toast/text: Theo");
                other.InRoom((int)GameRequestTypesCode_LIENG.USER_CALL);
                game.UntilShown("Canvas/playerMe/player/status: Thắng");
                // player2 loses its 100 plus its 300 call, 400 in all, and its cards are shown;
                // player1 ends at 50.400.
                Assert.Contains("Canvas/playerRight/player/chipChange: -400", PlayerLoop.Show());
                Assert.Contains("Canvas/playerRight/4_3: <4_3>", PlayerLoop.Show());
                game.UntilShown("Canvas/playerMe/player/money: 50.400");
                Assert.Equal(49600, Gold(game, "player2"));
            }
        }

        [Fact]
        public void ARaiseBeyondThePlayersMoneyOrOutOfTurnIsRefusedAndAFoldLeavesThePotToTheOther()
        {
            using (Harness game = new Harness())
            using (Bot other = Deal(game, 7, LIENG, "1_1 1_2 1_3 2_1 3_2 4_3", "Canvas/buttons/LIENG_raise_btn/label: TỐ"))
            {
                // Lowering the balance to 1000 after the deal makes the raise of 1000 typed next
                // too much.
                SetGold(game, 1000);
                game.Type("betSlider", "10");
                game.Click("LIENG_raise_btn");
                game.UntilShown("Không đủ tiền");
                // The refusal leaves the turn with player1: the bot saw no raise and all three
                // buttons remain.
                Assert.Empty(other.Notifications((int)WarpNotifyTypeCode.NOTIFY_USER_RAISE));
                Assert.Equal(new[] { "TỐ", "THEO", "ÚP BỎ" }, Values("Canvas/buttons"));
                // Sent as a Request so the answer can be read: a raise from the bot out of its
                // turn gets BAD_REQUEST.
                Bot.Frame refused = other.Request((int)WarpRequestTypeCode.UPDATE_PEERS, new JsonObject { ["type"] = (int)GameRequestTypesCode_LIENG.USER_RAISE, ["koin"] = 100 });
                Assert.Equal((int)ResultCode.BAD_REQUEST, refused.result);
                // Folding loses only the 100 already in the pot, and player2 ends at 50100.
                game.Click("LIENG_fold_btn");
                game.UntilShown("Canvas/playerRight/player/status: Thắng");
                Assert.Contains("Canvas/playerMe/player/chipChange: -100", PlayerLoop.Show());
                Assert.Equal(50100, Gold(game, "player2"));
            }
        }
    }
}
