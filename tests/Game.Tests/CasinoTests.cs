/*
 * Drives the Xoc Dia and Bau Cua tables through the real UI while a Bot account sits at the same
 * table on the in-process GameServer. Each test builds a Harness with fixed phase times through
 * Game, walks into a table with Enter, then waits on round phases with NextBetting and Opened and
 * places chips with Bet or Bets. Assertions read shown text lines from PlayerLoop.Show, the
 * client's Global._G user and, under server.sync, the server's own account record. Bets only count
 * during betting, which Betting detects from the clear button being present.
 */
using System;
using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The Xoc Dia and Bau Cua tables (Game_Xocdia_V2, Game_Baucua_V2) against the server stand-in; the
    /// second player at the table is a Bot.
    /// </summary>
    public class CasinoTests
    {
        /// <summary>
        /// Lobby ids match the lobby icons (icon_lobby_19, icon_lobby_20). Enter relies on Xoc Dia
        /// being the first lobby cell and any other id being the second.
        /// </summary>
        const int XocDia = 19, BauCua = 20;

        /// <summary>
        /// player1 logged in, with rounds of DEAL 2 s, BET 8 s, WAIT 1 s, END 5 s and CALCULATE 2 s.
        /// </summary>
        static Harness Game(Action<GameServer.Server> seed = null)
        {
            // The phase times are written before the caller's seed runs, so a seed can still
            // override one of them; the first test stretches BET to 20 s this way. With the
            // defaults, one full round is 2+8+1+5+2 = 18 s.
            Harness game = new Harness(seed: s =>
            {
                s.data["casino"]["times"] = JsonNode.Parse("{ \"DEAL\": 2, \"BET\": 8, \"WAIT\": 1, \"END\": 5, \"CALCULATE\": 2 }");
                if (seed != null) seed(s);
            });
            // After Start and LogIn the client is in list_game with player1's header shown, which
            // is where every Enter begins.
            game.Start();
            game.LogIn("player1", "123456");
            return game;
        }

        /// <summary>
        /// Opens Casino, the lobby and presses its gold or chip room button.
        /// </summary>
        static void Enter(Harness game, int lobbyId, string button = "casinoGold")
        {
            // The third game icon appearing marks the game list as loaded, and gameCell[0] is then
            // tapped as Casino.
            game.UntilShown("<icon_game_3>");
            game.Click("gameCell[0]");
            game.UntilShown("<icon_lobby_" + lobbyId + ">");
            game.Click(lobbyId == XocDia ? "lobbyCell[0]" : "lobbyCell[1]");
            game.UntilShown("CHƠI ICASH");
            game.Click(button);
            // The table's user panel showing player1's display name marks the table scene as
            // loaded and joined.
            game.UntilShown("Canvas/currentUser/nameTxt: Minh Anh");
        }

        /// <summary>
        /// Logs player2 in as a Bot, then joins it to the lobby and to a room of bet 1000. Callers
        /// pair chipType 1 with the default casinoGold button and 0 with casinoChip.
        /// </summary>
        static Bot Seated(Harness game, int lobbyId, int chipType = 1)
        {
            Bot bot = Bot.LoggedIn(game.server, "player2");
            bot.Request((int)WarpRequestTypeCode.JOIN_LOBBY, new { lobbyId = lobbyId });
            bot.Request((int)WarpRequestTypeCode.JOIN_ROOM, new { bet = 1000, type = chipType });
            return bot;
        }

        /// <summary>
        /// Sends the table's USER_SET_BET from inside the bot's room. The pot is the door number as
        /// shown, so BotBets(bot, 2, 2000) appears as 2.000 on door2's total.
        /// </summary>
        static void BotBets(Bot bot, int pot, int bet)
        {
            bot.InRoom((int)GameRequestTypesCode_XOCDIA.USER_SET_BET, new JsonObject { ["pot"] = pot, ["bet"] = bet });
        }

        /// <summary>
        /// Returns the text after the first ": " of the first line shown under the path, or null
        /// when nothing is shown there.
        /// </summary>
        static string Shown(string path)
        {
            return PlayerLoop.Show(path).Select(l => l.Substring(l.IndexOf(": ") + 2)).FirstOrDefault();
        }

        /// <summary>
        /// The clear-bets button (huycuocBtn) is gone once betting closes (first test), so its
        /// presence stands for the betting phase.
        /// </summary>
        static bool Betting() { return PlayerLoop.Find("Canvas/huycuocBtn") != null; }

        /// <summary>
        /// Waits for the next round's deal (the bowl shaking), then for its betting time.
        /// </summary>
        static void NextBetting(Harness game)
        {
            // Waiting up to 30 s, longer than one 18 s round, lets a table joined at any point
            // reach the next deal. Betting must then start within 5 s, after the 2 s DEAL.
            game.UntilShown("ĐANG XÓC", 30f);
            game.Until(Betting, 5f, "the betting time");
        }

        static void Bet(Harness game, int chip, int door)
        {
            // Chips are indexed from 0 in the order chipButtons lists their values, so chip 0 is
            // 500 in the gold room and 5K in the chip room.
            game.Click("chip" + chip);
            game.Click("door" + door);
            game.Run(0.2f);
        }

        /// <summary>
        /// Bets each chip on its door (pairs of chip and door) and waits for the balance they leave.
        /// </summary>
        static void Bets(Harness game, long balance, params int[] chipsAndDoors)
        {
            // Arguments are read in pairs. Bets(game, 48500, 0, 1, 0, 2, 0, 3) puts a 500 chip on
            // each of doors 1 to 3, and 50.000 minus 1.500 leaves 48.500.
            for (int i = 0; i < chipsAndDoors.Length; i += 2) Bet(game, chipsAndDoors[i], chipsAndDoors[i + 1]);
            Balance(game, balance);
        }

        static void Balance(Harness game, long balance)
        {
            // The balance is compared as text, so it goes through Ultility.FormatNumber; 48500 is
            // matched as 48.500.
            game.UntilShown("Canvas/currentUser/moneyTxt: " + Ultility.FormatNumber(balance), 5f);
        }

        /// <summary>
        /// Waits for the bowl to open and returns the coins (1 red) or dice faces it shows, read from their sprites.
        /// </summary>
        static int[] Opened(Harness game)
        {
            // Result sprites are the bowl's lines containing "<". For each, the number after the
            // last underscore is parsed. Summing the four Xoc Dia coins gives the red count, while
            // Bau Cua gives the three dice faces.
            game.Until(() => PlayerLoop.Show("Canvas/batdia").Any(l => l.Contains("<")), 30f, "the result");
            return PlayerLoop.Show("Canvas/batdia").Where(l => l.Contains("<")).Select(l => int.Parse(l.Split('_').Last().TrimEnd('>'))).ToArray();
        }

        /// <summary>
        /// Returns the door numbers 1 to 6 whose win label reads THẮNG, in ascending order, to
        /// compare with the expected winners.
        /// </summary>
        static int[] Lit() { return Enumerable.Range(1, 6).Where(d => Shown("Canvas/doors/door" + d + "/winEfx/label") == "THẮNG").ToArray(); }

        [Fact]
        public void TheTableShowsTheRoomWithItsBetsAndFollowsTheRoundToTheResultInTheHistory()
        {
            // BET is stretched to 20 s so the bot can bet and the client can still enter before
            // the countdown, checked above zero below, runs out.
            using (Harness game = Game(s => s.data["casino"]["times"]["BET"] = 20))
            using (Bot bot = Seated(game, XocDia))
            {
                // The bot bets only after its own ROOM_STATE_CHANGED reports state 1, and before
                // the client joins. The client must therefore show a bet placed before it arrived.
                game.Until(() => bot.Notifications((int)WarpNotifyTypeCode.ROOM_STATE_CHANGED).Any(f => (int)f.data["state"] == 1), 10f, "the bot's betting time");
                BotBets(bot, 2, 2000);
                Enter(game, XocDia);
                game.UntilShown("Canvas/doors/door2/txtAllBet: 2.000");
                // The 2.000 total is all the bot's, so the client's own stake stays 0 and its gold
                // stays at player1's starting 50.000.
                Assert.Equal("0", Shown("Canvas/doors/door2/txtOwnerBet"));
                Assert.Equal("50.000", Shown("Canvas/currentUser/moneyTxt"));
                Assert.Equal(new[] { "500", "2K", "10K", "50K" }, PlayerLoop.Show("chipButtons").Where(l => l.Contains("/value")).Select(l => l.Split(": ")[1]));
                Assert.True(Betting() && int.Parse(Shown("Canvas/batdia/time")) > 0);
                game.UntilShown("Nhà cái kết thúc nhận cược", 25f);
                Assert.False(Betting());
                // After betting closes, the bowl's four coins are read and summed into the red
                // count.
                int red = Opened(game).Sum();
                Assert.Equal(4, PlayerLoop.Show("Canvas/batdia").Count(l => l.Contains("<xocdia_")));
                // Expected lit doors are door 1 for an even red count or door 2 for odd, plus the
                // door at {4, 6, 0, 5, 3}[red], where 0 means none. With 3 red that gives doors 2
                // and 5; with 2 red, only door 1.
                Assert.Equal(new[] { red % 2 == 0 ? 1 : 2, new[] { 4, 6, 0, 5, 3 }[red] }.Where(d => d > 0).OrderBy(d => d), Lit());
                game.Click("btnHistory");
                // The two counters total 11 after this round. The newest item's sprite follows the
                // round's parity: spriteImages[0] for even, [1] for odd.
                Assert.Equal(11, int.Parse(Shown("historyPopup/CHẴN")) + int.Parse(Shown("historyPopup/LẺ")));
                Assert.Equal(red % 2 == 0 ? "<spriteImages[0]>" : "<spriteImages[1]>", PlayerLoop.Show("historyPopup/items").Last().Split(": ")[1]);
                game.Click("btnClose");
                // After the history closes, the table announces the wait, a new deal and betting.
                // By then the bowl shows no result sprites and door2's total is back to 0.
                game.UntilShown("Xin vui lòng chờ ván mới", 10f);
                game.UntilShown("ĐANG XÓC", 5f);
                game.UntilShown("Nhà cái bắt đầu nhận cược", 5f);
                Assert.DoesNotContain(PlayerLoop.Show("Canvas/batdia"), l => l.Contains("<"));
                Assert.Equal("0", Shown("Canvas/doors/door2/txtAllBet"));
            }
        }

        [Fact]
        public void ChipsGoOnTheTappedDoorWithOthersBetsAndClearingGivesThemBack()
        {
            // In the chip room, stakes come from koin, which starts at 200.000.
            using (Harness game = Game())
            using (Bot bot = Seated(game, XocDia, 0))
            {
                Enter(game, XocDia, "casinoChip");
                Assert.Equal(new[] { "5K", "20K", "100K", "500K" }, PlayerLoop.Show("chipButtons").Where(l => l.Contains("/value")).Select(l => l.Split(": ")[1]));
                NextBetting(game);
                // Chip 1 (20K) on door3 sets its own and total stakes to 20.000. The koin balance
                // drops to 180.000 on screen and in Global._G, and doors[2] (zero-based, so door3)
                // holds exactly one owner chip of index 1.
                Bet(game, 1, 3);
                game.UntilShown("Canvas/doors/door3/txtOwnerBet: 20.000");
                Assert.Equal("20.000", Shown("Canvas/doors/door3/txtAllBet"));
                Assert.Equal("180.000", Shown("Canvas/currentUser/moneyTxt"));
                Assert.Equal(180000, Global._G.user.koin);
                Assert.Single(XocdiaUIController.Instance.doors[2].chipOnColumn, c => c.isOwner && c.chipIndex == 1);
                // The bot's 5000 on pot 3 raises only the total, to 25.000. Clearing then removes
                // the client's 20.000, leaving 5.000, refunds koin to 200.000 and empties
                // ownerCoins.
                BotBets(bot, 3, 5000);
                game.UntilShown("Canvas/doors/door3/txtAllBet: 25.000");
                Assert.Equal("20.000", Shown("Canvas/doors/door3/txtOwnerBet"));
                game.Click("huycuocBtn");
                game.UntilShown("Canvas/doors/door3/txtOwnerBet: 0");
                Assert.Equal("5.000", Shown("Canvas/doors/door3/txtAllBet"));
                Assert.Equal("200.000", Shown("Canvas/currentUser/moneyTxt"));
                Assert.Equal(200000, Global._G.user.koin);
                Assert.Empty(XocdiaUIController.Instance.ownerCoins);
            }
        }

        [Fact]
        public void BetsAreRefusedOutsideBettingOnAFourthDoorAndBeyondTheBalance()
        {
            using (Harness game = Game())
            {
                Enter(game, XocDia);
                game.UntilShown("ĐANG XÓC", 30f);
                // Tapping a door while the bowl shakes is refused with a toast, and no money
                // moves.
                game.Click("door1");
                game.UntilShown("Hiện tại chưa thể đặt cửa");
                Assert.Equal("50.000", Shown("Canvas/currentUser/moneyTxt"));
                game.Until(Betting, 5f, "the betting time");
                // Three 500 chips fill doors 1 to 3. A fourth door is refused, and chip 3 (50K) is
                // refused because only 48.500 remains.
                Bets(game, 48500, 0, 1, 0, 2, 0, 3);
                game.Click("door4");
                game.UntilShown("Bạn không thể đặt quá 3 cửa");
                Bet(game, 3, 1);
                game.UntilShown("Không đủ tiền");
                Assert.Equal(new[] { "500", "500", "500", "0" }, Enumerable.Range(1, 4).Select(d => Shown("Canvas/doors/door" + d + "/txtOwnerBet")));
                Assert.Equal("48.500", Shown("Canvas/currentUser/moneyTxt"));
                // The server's gold is read under server.sync and must also be 48.500, since the
                // refused bets took nothing.
                lock (game.server.sync) Assert.Equal(48500, game.server.accounts[Global._G.user.id].user.gold);
            }
        }

        [Fact]
        public void AfterTheResultTheBalanceIsPaidByTheDoorsOddsAndTheLobbysHeaderFollows()
        {
            // Odds for doors 1 to 6 are seeded as 3, 3, 12, 12, 3, 3.
            using (Harness game = Game(s => s.data["casino"]["XOCDIA"]["oddsByDoor"] = JsonNode.Parse("[ 3, 3, 12, 12, 3, 3 ]")))
            {
                Enter(game, XocDia);
                NextBetting(game);
                Bets(game, 48500, 0, 1, 0, 2, 0, 3);
                int red = Opened(game).Sum();
                // Door 1 or door 2 wins by parity and returns 500 plus 3 × 500. Door 3 adds 500 +
                // 12 × 500 only on 4 red. With 4 red the total is 48500 + 500 + 1500 + 500 + 6000
                // = 57000; otherwise it is 50500.
                long expected = 48500 + 500 + 3 * 500 + (red == 4 ? 500 + 12 * 500 : 0);
                Balance(game, expected);
                Assert.Equal(expected, Global._G.user.gold);
                NextBetting(game);
                Bets(game, expected - 500, 0, 1);
                // The chip count is taken after the new 500 bet. Clearing must restore the balance
                // and leave one more object tagged chip than at that moment.
                int chips = GameObject.FindGameObjectsWithTag("chip").Length;
                game.Click("huycuocBtn");
                Balance(game, expected);
                Assert.Equal(chips + 1, GameObject.FindGameObjectsWithTag("chip").Length);
                // Leaving returns to list_game, where the header gold, the XÓC ĐĨA name and the
                // room buttons show again.
                game.Click("btnBack");
                game.Until(() => SceneManager.GetActiveScene().name == "list_game", 5f, "the lobby");
                game.UntilShown("Canvas/hudGroup/gold: " + Ultility.FormatNumber(expected));
                Assert.Contains("Canvas/hudGroup/gameName: XÓC ĐĨA", PlayerLoop.Show());
                game.UntilShown("CHƠI ICASH");
            }
        }

        [Fact]
        public void BauCuaPaysEachDoorByTheDiceShowingItsFace()
        {
            using (Harness game = Game())
            {
                Enter(game, BauCua);
                NextBetting(game);
                // Chips 0, 1 and 2 (500, 2K, 10K) go on doors 1, 2 and 6, leaving 50.000 − 12.500
                // = 37.500.
                Bets(game, 37500, 0, 1, 1, 2, 2, 6);
                int[] faces = Opened(game);
                Assert.Equal(3, faces.Length);
                // Each door pays its stake times one plus the number of dice showing its face, or
                // nothing when none do. Faces 2, 2, 5 pay door 2 2000 × 3 = 6000, giving 43.500.
                long expected = 37500 + new[] { 1, 2, 6 }.Zip(new[] { 500, 2000, 10000 }, (d, bet) => faces.Contains(d) ? bet * (1 + faces.Count(f => f == d)) : 0).Sum();
                Balance(game, expected);
                Assert.Equal(faces.Distinct().OrderBy(f => f), Lit());
                lock (game.server.sync) Assert.Equal(expected, game.server.accounts[Global._G.user.id].user.gold);
            }
        }

        [Fact]
        public void PlayersHistoryChatInfoBuyAndLeavingBackToTheCasinoLobby()
        {
            // The seed clears player2's avatar before the server starts, and the players list must
            // still name player2.
            using (Harness game = Game(s => s.FindAccount(a => a.user.userName == "player2").user.avatar = null))
            using (Bot bot = Seated(game, BauCua))
            {
                Enter(game, BauCua);
                game.Click("btnPlayers");
                game.UntilShown("NameTxt: Quốc Bảo");
                Assert.Equal(new[] { "Minh Anh", "Quốc Bảo" }, PlayerLoop.Show("playerList").Where(l => l.Contains("NameTxt")).Select(l => l.Split(": ")[1]).OrderBy(n => n));
                game.Click("btnHistory");
                // History lines come three per round, so 30 lines make 10 rounds. The six face
                // counters sum to 30, three dice per round.
                Assert.Equal(10, PlayerLoop.Show("historyPopup/items").Count / 3);
                Assert.Equal(30, new[] { "BẦU", "CUA", "TÔM", "CÁ", "GÀ", "NAI" }.Sum(f => int.Parse(Shown("historyPopup/" + f))));
                game.Click("btnClose");
                game.Click("btnShowChat");
                game.Type("inputChat", "chào cả nhà");
                game.Click("btnSendChat");
                game.UntilShown("ChatTxt: chào cả nhà");
                Assert.Contains(bot.Notifications((int)WarpNotifyTypeCode.CHAT_NOTIFICATION), f => (string)f.data["message"] == "chào cả nhà");
                // The bot replies into the room whose id the client holds in Global._G, and the
                // reply shows with the bot's name.
                bot.Send((int)WarpRequestTypeCode.CHAT, new { roomId = Global._G.currentRoom.room.id, message = "chào bạn", chatType = 0, data = "" });
                game.UntilShown("ChatTxt: chào bạn");
                Assert.Contains(PlayerLoop.Show("Canvas/chat"), l => l.EndsWith("NameTxt: Quốc Bảo"));
                game.Click("currentUser");
                game.UntilShown("popup_userInfo/window/infoGroup/displayName: Minh Anh", 5f);
                // The top-up popup opens from the user info popup, and back still leaves the table
                // for list_game.
                game.Click("btnBuy");
                game.Until(() => PlayerLoop.Find("popup_topup") != null, 5f, "the top-up popup");
                game.Click("btnBack");
                game.Until(() => SceneManager.GetActiveScene().name == "list_game", 5f, "the lobby");
                game.UntilShown("CHƠI ICASH");
                Assert.Contains("Canvas/hudGroup/gameName: BẦU CUA", PlayerLoop.Show());
                // Once the client leaves the table, the bot is sent a LEAVE_ROOM notification.
                game.Until(() => bot.Notifications((int)WarpNotifyTypeCode.LEAVE_ROOM).Any(), 5f, "the bot told of the leave");
            }
        }
    }
}
