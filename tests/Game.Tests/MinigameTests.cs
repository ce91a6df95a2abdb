/*
 * Tests the lobby's minigame panel against the GameServer, with player1 logged in by Game and gold
 * read from the server account under server.sync. Each game is opened through Open, which clicks
 * the menu button and then the game's button. The expected balances are derived from the server's
 * paytables and the shown dice or card lines, then compared with both the client's user and the
 * server account. A second player, a Bot, places bets or spins so that shared pots and jackpots
 * move. Face turns a ring's final rotation into a 1-based face index for the paytable lookup.
 */
using System;
using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The minigame panel in the lobby: Tai Xiu, Lucky Spin, Mini Poker and their menu, against the server stand-in.
    /// </summary>
    public class MinigameTests
    {
        /// <summary>
        /// TAI_XIU request code used by the bot's Tai Xiu requests.
        /// </summary>
        const int TaiXiu = (int)WarpRequestTypeCode.TAI_XIU;

        /// <summary>
        /// The Tai Xiu timing is seeded first and the caller's seed runs after it, so a test can
        /// override a value, as the betting of 8 below does. The returned Harness is already
        /// started and logged in as player1.
        /// </summary>
        static Harness Game(Action<GameServer.Server> seed = null)
        {
            Harness game = new Harness(seed: s =>
            {
                s.data["taiXiu"] = JsonNode.Parse("{ \"betting\": 30, \"balancing\": 3, \"result\": 5 }");
                if (seed != null) seed(s);
            });
            game.Start();
            game.LogIn("player1", "123456");
            return game;
        }

        static void Open(Harness game, string button)
        {
            game.Click("btnMinigame");
            game.Click(button);
        }

        static long Gold(Harness game)
        {
            // Reads the server's gold for the client's logged-in user, not the client's copy.
            lock (game.server.sync) return game.server.accounts[Global._G.user.id].user.gold;
        }

        /// <summary>
        /// The face a ring stopped on, read from its angle: faces are the given degrees apart, face 1 at 0.
        /// </summary>
        static int Face(GameObject ring, int degrees, int faces)
        {
            // Rounds the angle to whole steps, wraps into 0..faces-1, then adds 1. For example, z
            // = 90 with 30-degree steps gives 3 and so face 4. z = 355 rounds to 12, which wraps
            // to 0 and gives face 1.
            return ((int)Math.Round(ring.transform.rotation.eulerAngles.z / degrees) % faces + faces) % faces + 1;
        }

        /// <summary>
        /// Waits for the 20 past results, a running timer, and the betting phase (up to 60
        /// seconds). The bot joins and bets 500 with pot 0, which shows on the Xiu side. Player1
        /// bets 5.000 on Tai, clears it, and bets again. Tai then exceeds Xiu by 4.500, which is
        /// refunded, leaving 500 at stake on each side.
        /// </summary>
        [Fact]
        public void TaiXiuShowsBothPlayersBetsRefundsTheLargerSideAndSettlesTheRound()
        {
            using (Harness game = Game())
            using (Bot bot = Bot.LoggedIn(game.server, "player2"))
            {
                Open(game, "btnTaiXiu");
                game.Until(() => PlayerLoop.Show("taixiu/thanhvi").Count == 20, 5f, "the last 20 results");
                Assert.True(int.Parse(PlayerLoop.Show("taixiu/bowlGroup/timer/timeText").Single().Split(": ")[1]) > 0);
                game.UntilShown("Nhà cái nhận cược!", 60f);
                bot.Request(TaiXiu, new { type = 23, chipType = 1 });
                bot.Request(TaiXiu, new { type = 214, bet = 500, pot = 0 });
                game.UntilShown("taixiu/xiuGroup/pot: 500");
                game.Click("chip5K");
                game.Click("taixiu/btnTai");
                game.UntilShown("taixiu/taiGroup/mine: 5.000");
                game.Click("taixiu/btnClear");
                // Clear must bring player1's own Tai bet back to 0 before the bet is placed again.
                game.UntilShown("taixiu/taiGroup/mine: 0");
                game.Click("taixiu/btnTai");
                game.UntilShown("taixiu/taiGroup/pot: 5.000");
                game.UntilShown("Bạn đã được hoàn trả 4.500 cửa tài", 40f);
                game.UntilShown("Kết thúc ván", 10f);
                // Each die line carries a <xucxac_ tag whose second-to-last character is the die's
                // digit. Those digits are summed, and a point above 10 means Tai wins.
                int point = PlayerLoop.Show("taixiu/bowlGroup/timeCircle").Where(l => l.Contains("<xucxac_")).Sum(l => l[l.Length - 2] - '0');
                // Player1's 500 matched on Tai wins or loses 500, so gold must be 50000 plus or
                // minus 500 on both client and server.
                int change = point > 10 ? 500 : -500;
                Assert.Equal(50000 + change, Global._G.user.gold);
                Assert.Equal(50000 + change, Gold(game));
                game.UntilShown(Ultility.CoinToString(change) + "iCash");
                Assert.Contains("Canvas/hudGroup/gold: " + Ultility.FormatNumber(50000 + change), PlayerLoop.Show());
                Assert.Contains(PlayerLoop.Show("taixiu"), l => l.EndsWith(point > 10 ? "taiAnim: TÀI THẮNG" : "xiuAnim: XỈU THẮNG"));
                game.Click("taixiu/btnHistory");
                // The history row shows the same win or loss and the 500 that stayed on Tai.
                game.UntilShown("txHistory/list/row/win: " + Ultility.CoinToString(change));
                Assert.Contains(PlayerLoop.Show("popup/txHistory"), l => l.EndsWith("row/tai: 500"));
                // After the next round's shaking message, closing must remove the Tai Xiu panel.
                game.UntilShown("Bắt đầu xóc", 10f);
                game.Click("taixiu/btnClose");
                Assert.Empty(PlayerLoop.Show("Minigame/taixiu"));
            }
        }

        [Fact]
        public void ATaiXiuBetOutsideBettingTimeIsRefused()
        {
            // Betting is shortened to 8, so the stop-and-balance phase arrives sooner. A click on
            // Tai then is refused, and neither the shown bet nor the gold changes.
            using (Harness game = Game(s => s.data["taiXiu"]["betting"] = 8))
            {
                Open(game, "btnTaiXiu");
                game.UntilShown("Ngừng nhận cược và cân cửa", 60f);
                game.Click("taixiu/btnTai");
                game.UntilShown("Ván mới chưa bắt đầu. Vui lòng đợi giây lát!");
                Assert.Contains("UIHelper/Canvas/Minigame/taixiu/taiGroup/mine: 0", PlayerLoop.Show());
                Assert.Equal(50000, Gold(game));
            }
        }

        [Fact]
        public void LuckySpinTurnsTheRingsToTheDrawnFacesPaysThemAndListsTheSpin()
        {
            // With jackpotFaces emptied, the expected balances below use only the large and small
            // paytable entries.
            using (Harness game = Game(s => s.data["miniGames"]["luckySpin"]["jackpotFaces"] = new JsonArray()))
            using (Bot bot = Bot.LoggedIn(game.server, "player2"))
            {
                Open(game, "btnLuckySpin");
                game.UntilShown("luckySpin/game/jackpot: 100.000");
                // The bot joins and spins once, which must lift the shown jackpot by 200.
                bot.Request((int)MINIGAME_ID.MINI_SPIN, new { type = 23, bet = 0, chipType = 1 });
                bot.Request((int)MINIGAME_ID.MINI_SPIN, new { type = 202 });
                game.UntilShown("luckySpin/game/jackpot: 100.200", 20f);
                game.Click("luckySpin/game/btnSpin");
                LuckySpin spin = Minigame.Instance.luckySpin;
                game.Until(() => spin.isSpin, 5f, "the spin");
                // A second click while spinning only shows the please-wait message.
                game.Click("luckySpin/game/btnSpin");
                game.UntilShown("Vui lòng chờ...");
                game.Until(() => !spin.isSpin, 5f, "the end of the spin");
                JsonNode paytable = game.server.data["miniGames"]["luckySpin"];
                // A spin costs 2000 gold. The large ring has 12 faces 30 degrees apart and pays
                // gold, and the small ring has 8 faces 45 degrees apart and pays koin, each read
                // from paytable at face minus one.
                long gold = 50000 - 2000 + (int)paytable["large"][Face(spin.largeCircle, 30, 12) - 1];
                long koin = 200000 + (int)paytable["small"][Face(spin.smallCircle, 45, 8) - 1];
                Assert.Equal(gold, Gold(game));
                Assert.Equal(koin, Global._G.user.koin);
                Assert.Contains("Canvas/hudGroup/gold: " + Ultility.FormatNumber(gold), PlayerLoop.Show());
                game.Click("luckySpin/game/btnHistory");
                game.Click("tabUser");
                game.UntilShown("userHistory/list/row/bet: 2.000");
                game.Click("popup/btnClose");
                game.Click("luckySpin/game/btnSpin");
                game.Until(() => spin.isSpin, 5f, "the second spin");
                // Closing mid-spin is deferred: the button stays shown until the spin ends, then
                // the game closes. The second spin must still be charged and paid.
                game.Click("luckySpin/game/btnClose");
                game.UntilShown("Bạn sẽ rời game sau khi vòng quay kết thúc.");
                Assert.Contains(PlayerLoop.Show(), l => l.Contains("luckySpin/game/btnSpin"));
                game.Until(() => !PlayerLoop.Show().Any(l => l.Contains("luckySpin/game/")), 10f, "the game to close");
                Assert.Equal(gold - 2000 + (int)paytable["large"][Face(spin.largeCircle, 30, 12) - 1], Gold(game));
                Assert.Equal(koin + (int)paytable["small"][Face(spin.smallCircle, 45, 8) - 1], Global._G.user.koin);
            }
        }

        [Fact]
        public void ALuckySpinWithoutEnoughGoldIsRefused()
        {
            using (Harness game = Game())
            {
                // Gold is set below the 2000 cost of a spin, so the spin must be refused with gold
                // untouched and no spin started.
                lock (game.server.sync) game.server.accounts[Global._G.user.id].user.gold = 1000;
                Open(game, "btnLuckySpin");
                game.UntilShown("luckySpin/game/jackpot: 100.000");
                game.Click("luckySpin/game/btnSpin");
                game.UntilShown("Không đủ tiền");
                Assert.Equal(1000, Gold(game));
                Assert.False(Minigame.Instance.luckySpin.isSpin);
            }
        }

        [Fact]
        public void MiniPokerDealsFiveCardsOntoTheResultAndPaysTheHand()
        {
            using (Harness game = Game())
            {
                Open(game, "btnMiniPoker");
                game.UntilShown("miniPoker/game/jackpot: 50.000");
                game.Click("miniPoker/game/btnSpin");
                // UntilShown returns the matching line, which holds the result text.
                string result = game.UntilShown("miniPoker/game/result: ", 10f);
                string[] cards = PlayerLoop.Show("miniPoker/game").Where(l => l.Contains("/card")).ToArray();
                // The part of each card line from '<' is the card's tag, and five cards must all
                // differ.
                Assert.Equal(5, cards.Select(l => l.Substring(l.IndexOf('<'))).Distinct().Count());
                // One spin at a cost of 100 lifts the jackpot from 50.000 to 50.010.
                Assert.Equal("UIHelper/Canvas/Minigame/miniPoker/game/jackpot: 50.010", PlayerLoop.Show("miniPoker/game/jackpot").Single());
                // A result ending in " 0" pays nothing. Otherwise the digits after the last '+'
                // with dots removed are the payout, so "+1.500" gives 1500.
                long payout = result.EndsWith(" 0") ? 0 : long.Parse(result.Substring(result.LastIndexOf('+') + 1).Replace(".", ""));
                Assert.Equal(50000 - 100 + payout, Gold(game));
                Assert.Equal(50000 - 100 + payout, Global._G.user.gold);
                game.Click("miniPoker/game/btnHistory");
                game.Click("tabUser");
                // The history win is payout minus the 100 cost, formatted with vi-VN group
                // separators, such as 1400 shown as 1.400.
                game.UntilShown("userHistory/list/row/win: " + (payout - 100).ToString("N0", new System.Globalization.CultureInfo("vi-VN")));
                game.Click("popup/btnClose");
                game.Click("miniPoker/game/btnClose");
                game.Until(() => !PlayerLoop.Show().Any(l => l.Contains("miniPoker/game/")), 5f, "the game to close");
            }
        }

        /// <summary>
        /// The minigame button toggles the menu. While Lucky Spin is open, asking for Tai Xiu shows
        /// the already-in-a-minigame message and opens neither Tai Xiu nor the menu.
        /// </summary>
        [Fact]
        public void TheMenuTogglesAndOpensOneGameAtATime()
        {
            using (Harness game = Game())
            {
                game.Click("btnMinigame");
                Assert.Contains("UIHelper/Canvas/Minigame/menu/btnTaiXiu/label: TÀI XỈU", PlayerLoop.Show());
                game.Click("btnMinigame");
                Assert.DoesNotContain(PlayerLoop.Show(), l => l.Contains("Minigame/menu"));
                Open(game, "btnLuckySpin");
                game.UntilShown("luckySpin/game/jackpot: 100.000");
                Open(game, "btnTaiXiu");
                game.UntilShown("Bạn đang tham gia minigame...");
                Assert.DoesNotContain(PlayerLoop.Show(), l => l.Contains("Minigame/taixiu") || l.Contains("Minigame/menu"));
            }
        }
    }
}
