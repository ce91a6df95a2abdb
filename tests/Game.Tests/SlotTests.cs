/*
 * Tests the slot machine scene. It walks a logged-in player1 from the lobby into slot room 1, then
 * checks the board texts reported by PlayerLoop.Show and the gold the server keeps. Room seeds the
 * server before Start: it sets growEvery to 0.0 and, when faces are given, replaces the machine's
 * reels so every spin lands on known symbols. Gold, Lit and Status are read-only helpers used by
 * the assertions. The expected numbers assume player1 starts with 50.000 gold and that each
 * selected line costs 100, so all nine lines cost 900.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The slot machine scene (Scene_Slot) in slot room 1 (bet 100, jackpot 500.000), against the server stand-in.
    /// </summary>
    public class SlotTests
    {
        /// <summary>
        /// Each int becomes a one-face strip for that reel, so Room(7, 7, 7, 7, 7) makes every
        /// visible cell show face 7. With no arguments the reel data is left as seeded.
        /// </summary>
        static Harness Room(params int[] reels)
        {
            Harness game = new Harness(seed: s =>
            {
                s.data["slotRooms"]["growEvery"] = 0.0;
                if (reels.Length > 0) s.data["slotMachine"]["reels"] = new JsonArray(reels.Select(f => (JsonNode)new JsonArray(f)).ToArray());
            });
            game.Start();
            game.LogIn("player1", "123456");
            // The route to the slot: wait for the game icons, open gameCell[2], then lobbyCell[0],
            // then slotCell[0] once its jackpot reads 500.000.
            game.UntilShown("<icon_game_3>");
            game.Click("gameCell[2]");
            game.UntilShown("<icon_lobby_18>");
            game.Click("lobbyCell[0]");
            game.UntilShown("slotCell/jackpot: 500.000");
            game.Click("slotCell[0]");
            // Returns only when Scene_Slot is active and the room data is loaded. The caller owns
            // the Harness and disposes it through using.
            game.Until(() => SceneManager.GetActiveScene().name == "Scene_Slot" && SlotUIController.GetRoomData() != null, 10f, "the slot room");
            return game;
        }

        static long Gold(Harness game)
        {
            // Reads under server.sync, as each test here does whenever it touches server state.
            lock (game.server.sync) return game.server.accounts[Global._G.user.id].user.gold;
        }

        static string[] Lit()
        {
            // Machine lines have the form Canvas/board/machine/reelN/rowM/win. Splitting on '/'
            // puts reelN at index 3 and rowM at index 4, which are joined into, for example,
            // reel0/row1.
            return PlayerLoop.Show("Canvas/board/machine").Where(l => l.EndsWith("/win: ★")).Select(l => l.Split('/')[3] + "/" + l.Split('/')[4]).ToArray();
        }

        static string Status(int lines, string bet)
        {
            // The count and total appear in identical rich-text tags. Status(9, "900") means nine
            // lines at 100 each. The total is a string because it is matched as displayed, with
            // thousands separators.
            return "Canvas/board/status: Bạn đã chọn <b><color=#FFC800FF>" + lines + "</color></b> dòng, tổng cược là <b><color=#FFC800FF>" + bet + "</color></b> iCash";
        }

        [Fact]
        public void TheRoomShowsTheGoldTheCountingJackpotAndAllLinesSelected()
        {
            using (Harness game = Room())
            {
                game.UntilShown("Canvas/top/jackpot: 500.000");
                Assert.Contains("Canvas/top/gold: 50.000", PlayerLoop.Show());
                Assert.Contains(Status(9, "900"), PlayerLoop.Show());
                Assert.Equal(9, PlayerLoop.Show("Canvas/board/lines").Count(l => l.EndsWith("(on)")));
                // SetJackpot raises room 1's jackpot on the server. The display must start moving
                // without jumping straight to 510.000, and must reach 510.000 within 5f.
                lock (game.server.sync) game.server.SetJackpot(1, 510000);
                game.Until(() => PlayerLoop.Show("Canvas/top/jackpot").Single() != "Canvas/top/jackpot: 500.000", 5f, "the count-up");
                Assert.DoesNotContain("Canvas/top/jackpot: 510.000", PlayerLoop.Show());
                game.UntilShown("Canvas/top/jackpot: 510.000", 5f);
            }
        }

        [Fact]
        public void LinesAreChosenOnTheBoardOrTheTabInStepAndSpinningWithoutOneOpensTheTab()
        {
            using (Harness game = Room())
            {
                game.Click("btnLines");
                // btnOdd and btnEven replace the selection rather than adding to it. Line numbers
                // are taken from the ButtonLine_N names by splitting on '_' and ':'.
                game.Click("btnOdd");
                Assert.Equal(new[] { "1", "3", "5", "7", "9" }, PlayerLoop.Show("Canvas/board/lines").Where(l => l.EndsWith("(on)")).Select(l => l.Split('_', ':')[1]));
                Assert.Contains(Status(5, "500"), PlayerLoop.Show());
                game.Click("btnEven");
                Assert.Equal(new[] { "2", "4", "6", "8" }, PlayerLoop.Show("Canvas/board/lines").Where(l => l.EndsWith("(on)")).Select(l => l.Split('_', ':')[1]));
                // With no line selected, a spin is refused: the message appears, the lines tab
                // opens and the status asks for lines. No gold is taken, since it is still 50000
                // at the end.
                game.Click("btnNone");
                game.Click("popup/btnClose");
                game.Click("btnSpin");
                game.UntilShown("Vui lòng chọn dòng cược...!");
                Assert.Contains("Canvas/popup/tabBar/tabLines: (on)", PlayerLoop.Show());
                Assert.Contains("Canvas/board/status: Vui lòng chọn dòng cược! Chúc bạn may mắn!", PlayerLoop.Show());
                // Board buttons and tab buttons mirror each other. ButtonLine_3 lights TabLine_3
                // and TabLine_5 lights ButtonLine_5, giving 2 lines and a 200 total.
                game.Click("ButtonLine_3");
                Assert.Contains("Canvas/popup/lines/TabLine_3: (on)", PlayerLoop.Show());
                game.Click("TabLine_5");
                Assert.Contains("Canvas/board/lines/ButtonLine_5: (on)", PlayerLoop.Show());
                Assert.Contains(Status(2, "200"), PlayerLoop.Show());
                game.Click("btnAll");
                Assert.Contains(Status(9, "900"), PlayerLoop.Show());
                Assert.Equal(50000, Gold(game));
            }
        }

        [Fact]
        public void ASpinStopsOnTheDrawnFacesLightsEachWinningLineAndPaysTheJackpot()
        {
            using (Harness game = Room(7, 7, 7, 7, 7))
            {
                game.Click("btnSpin");
                game.Until(() => SlotUIController.Instance.slotBehavior.isSpining, 5f, "the spin");
                // Pressing btnSpin again while the reels turn must only show the wait message, not
                // start a second spin.
                game.Click("btnSpin");
                game.UntilShown("Vui lòng đợi...!");
                game.UntilShown("Canvas/board/MinigameEfx/content: NỔ HŨ", 5f);
                // Every machine cell that is not a win marker must show face 7. The win is
                // 500.090, and gold is 50.000 - 900 + 500.090 = 549.190, the same on the server
                // and in Global._G.user.
                Assert.All(PlayerLoop.Show("Canvas/board/machine").Where(l => !l.EndsWith("★")), l => Assert.EndsWith("<slot_1_7>", l));
                Assert.Contains("Canvas/board/win: 500.090", PlayerLoop.Show());
                Assert.Contains("Canvas/top/gold: 549.190", PlayerLoop.Show());
                Assert.Equal(549190, Gold(game));
                Assert.Equal(549190, Global._G.user.gold);
                // Winning lines light one at a time, each within 1f: first the row1 line across
                // all five reels, then the row0 line.
                game.Until(() => Lit().Length > 0, 1f, "the first line");
                Assert.Equal(new[] { "reel0/row1", "reel1/row1", "reel2/row1", "reel3/row1", "reel4/row1" }, Lit());
                game.Until(() => Lit().Contains("reel0/row0"), 1f, "the second line");
                Assert.Equal(new[] { "reel0/row0", "reel1/row0", "reel2/row0", "reel3/row0", "reel4/row0" }, Lit());
                // After the jackpot is paid, the display must return to 500.000.
                game.UntilShown("Canvas/top/jackpot: 500.000", 5f);
            }
        }

        [Fact]
        public void FreeSpinsAreShownAndSpentBeforeGold()
        {
            // With 6, 6, 6, 1, 2 the first spin pays its 900 bet (50.000 - 900 = 49.100) and shows
            // nine free spins.
            using (Harness game = Room(6, 6, 6, 1, 2))
            {
                game.Click("btnSpin");
                game.UntilShown("Canvas/board/btnSpin/status: MIỄN PHÍ X9", 5f);
                Assert.Equal(49100, Gold(game));
                game.Until(() => !SlotUIController.Instance.slotBehavior.isSpining, 5f, "the end of the spin");
                // The next spin is free, so gold stays at 49.100. The counter goes to 9 - 1 + 9 =
                // 17 because the fixed reels repeat the same result.
                game.Click("btnSpin");
                game.UntilShown("Canvas/board/btnSpin/status: MIỄN PHÍ X17", 5f);
                Assert.Equal(49100, Gold(game));
            }
        }

        [Fact]
        public void TrialSpinsLeaveTheBalanceAndAutoSpinKeepsSpinningUntilTurnedOff()
        {
            using (Harness game = Room(7, 7, 7, 7, 7))
            {
                GameServer.Account me = game.server.accounts[Global._G.user.id];
                // A trial spin shows a 500.000 win but must leave both gold and the jackpot
                // unchanged.
                game.Click("btnTrial");
                Assert.Contains("Canvas/board/btnSpin/status: - THỬ -", PlayerLoop.Show());
                game.Click("btnSpin");
                game.UntilShown("Canvas/board/win: 500.000", 5f);
                Assert.Contains("Canvas/top/gold: 50.000", PlayerLoop.Show());
                Assert.Equal(50000, Gold(game));
                game.Until(() => !SlotUIController.Instance.slotBehavior.isSpining, 5f, "the end of the trial");
                Assert.Contains("Canvas/top/jackpot: 500.000", PlayerLoop.Show());
                // Trial is turned off and auto on, and a single btnSpin must produce two recorded
                // spins in room 1's history; the trial spin is not among them. After auto is
                // turned off, 10f later the count is still 2 and the reels are idle.
                game.Click("btnTrial");
                game.Click("btnAuto");
                game.Click("btnSpin");
                game.Until(() => { lock (game.server.sync) return game.server.SlotHistory(me, 1).Count == 2; }, 20f, "a second spin");
                game.Click("btnAuto");
                game.Run(10f);
                lock (game.server.sync) Assert.Equal(2, game.server.SlotHistory(me, 1).Count);
                Assert.False(SlotUIController.Instance.slotBehavior.isSpining);
            }
        }

        [Fact]
        public void TheHistoryTabsListTheJackpotWinnersAndThePlayersSpins()
        {
            using (Harness game = Room(7, 7, 7, 7, 7))
            {
                game.Click("btnSpin");
                game.UntilShown("Canvas/board/win: 500.090", 5f);
                // The jackpot tab's row reads name, time, bet and win. The user tab's row reads
                // six fields, including the 900 total and a description.
                game.Click("btnRank");
                game.UntilShown("huHistory/list/row/name: Minh Anh");
                Assert.Equal(new[] { "Minh Anh", "Vừa xong", "100", "500.090" }, PlayerLoop.Show("Canvas/popup/huHistory").Select(l => l.Split(": ")[1]));
                game.Click("tabUser");
                game.UntilShown("userHistory/list/row/des: Đập hũ");
                Assert.Equal(new[] { "1", "Vừa xong", "100", "900", "500.090", "Đập hũ" }, PlayerLoop.Show("Canvas/popup/userHistory").Select(l => l.Split(": ")[1]));
            }
        }

        [Fact]
        public void BackLeavesAfterTheSpinForTheSlotRoomsAndBuyOpensTopUp()
        {
            using (Harness game = Room())
            {
                // btnBuy only has to open popup_topup. btnBack during a spin must first announce
                // the leave while the scene stays Scene_Slot.
                game.Click("btnBuy");
                Assert.NotNull(PlayerLoop.Find("popup_topup"));
                game.Click("btnSpin");
                game.Until(() => SlotUIController.Instance.slotBehavior.isSpining, 5f, "the spin");
                game.Click("btnBack");
                game.UntilShown("Bạn sẽ rời phòng sau khi kết thúc quay");
                Assert.Equal("Scene_Slot", SceneManager.GetActiveScene().name);
                // Once the spin ends, the scene returns to list_game, the slot list shows a
                // jackpot again, and the only server session must have no room.
                game.Until(() => SceneManager.GetActiveScene().name == "list_game", 10f, "the lobby");
                game.UntilShown("slotCell/jackpot: 500.");
                lock (game.server.sync) Assert.Null(game.server.sessions.Values.Single().room);
            }
        }

        [Fact]
        public void ASpinWithoutEnoughGoldIsRefusedAndTheReelsReset()
        {
            using (Harness game = Room())
            {
                // Gold is set to 500, below the 900 cost of nine lines. The refused spin must
                // leave gold, the spinning flag, the win text and the lit lines untouched.
                lock (game.server.sync) game.server.accounts[Global._G.user.id].user.gold = 500;
                game.Click("btnSpin");
                game.UntilShown("Không đủ tiền");
                Assert.Equal(500, Gold(game));
                Assert.False(SlotUIController.Instance.slotBehavior.isSpining);
                Assert.Contains("Canvas/board/win: 0", PlayerLoop.Show());
                Assert.Empty(Lit());
            }
        }

        [Fact]
        public void ATaiXiuRoundSettledInTheSlotScreenShowsTheNewBalanceThere()
        {
            using (Harness game = Room())
            using (Bot bot = Bot.LoggedIn(game.server, "player2"))
            {
                game.Click("btnMinigame");
                game.Click("btnTaiXiu");
                game.UntilShown("Nhà cái nhận cược!", 60f);
                bot.Request((int)WarpRequestTypeCode.TAI_XIU, new { type = 23, chipType = 1 });
                bot.Request((int)WarpRequestTypeCode.TAI_XIU, new { type = 214, bet = 5000, pot = 0 });
                game.Click("chip5K");
                game.Click("taixiu/btnTai");
                game.UntilShown("Kết thúc ván", 60f);
                // Settling the round must change gold, and the slot screen's top bar must show the
                // new value formatted by Ultility.FormatNumber.
                Assert.NotEqual(50000, Global._G.user.gold);
                Assert.Contains("Canvas/top/gold: " + Ultility.FormatNumber(Global._G.user.gold), PlayerLoop.Show());
            }
        }
    }
}
