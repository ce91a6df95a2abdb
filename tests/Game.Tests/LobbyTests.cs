/*
 * Tests list_game after a real login on a fresh Harness: game icons, lobbies, rooms and bet
 * levels, casino room buttons, slot jackpots, announcements and headlines, badges, world chat,
 * balance pushes, and the settings and feedback popups. Screens are read as lines from
 * PlayerLoop.Show, usually reduced to their values by Values. Server data is changed directly
 * under server.sync, and the client then learns of it through a server push or a fresh request.
 * OpenLobby finds a lobby by its icon rather than by a fixed cell index.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The lobby (list_game) after login: games, lobbies, rooms and what the lobby shows around them.
    /// </summary>
    public class LobbyTests
    {
        static GameServer.Account Account(Harness game, string userName)
        {
            return game.server.FindAccount(a => a.user.userName == userName);
        }

        static string[] Values(string under)
        {
            // Keeps each shown line's text after its first ": ", in screen order, so positions can
            // be matched to cell indices.
            return PlayerLoop.Show(under).Select(l => l.Substring(l.IndexOf(": ") + 2)).ToArray();
        }

        /// <summary>
        /// Taps the game, waits for its lobbies and taps the lobby of that icon.
        /// </summary>
        static void OpenLobby(Harness game, int gameIndex, string lobbyIcon)
        {
            game.UntilShown("<icon_game_3>");
            game.Click("gameCell[" + gameIndex + "]");
            game.UntilShown(lobbyIcon);
            // The cell index is the icon's position among lobbyContent's values. UntilShown has
            // already waited for that icon, so IndexOf finds it.
            game.Click("lobbyCell[" + System.Array.IndexOf(Values("lobbyContent"), lobbyIcon) + "]");
        }

        [Fact]
        public void BrowsingJoinsARoomLoadsItsSceneAndComingBackReopensTheLobbysRooms()
        {
            using (Harness game = new Harness())
            {
                game.Start();
                game.LogIn("player1", "123456");
                game.UntilShown("<icon_game_3>");
                // Three game icons are shown. gameCell[1] opens ten lobby entries, and
                // lobbyCell[0] opens the TIẾN LÊN rooms with eight bet values, the last being
                // KHÓA, plus a two-player top list.
                Assert.Equal(new[] { "<icon_game_1>", "<icon_game_2>", "<icon_game_3>" }, Values("gameContentGroup"));
                game.Click("gameCell[1]");
                game.UntilShown("<icon_lobby_7>");
                Assert.Equal(10, Values("lobbyContent").Length);
                game.Click("lobbyCell[0]");
                game.UntilShown("topCell/name: Quốc Bảo");
                Assert.Contains("Canvas/hudGroup/gameName: TIẾN LÊN", PlayerLoop.Show());
                Assert.Equal(new[] { "100", "500", "1000", "5000", "10.000", "50.000", "100.000", "KHÓA" }, Values("goldBetGroup"));
                Assert.Equal(new[] { "1.", "Minh Anh", "2.", "Quốc Bảo" }, Values("topUserContent"));
                // betCell[6] (100.000) leaves the client in list_game. betCell[1] (500) joins a
                // room of bet 500 and chipType 1 that contains player1 and loads Game_TLMNDL_V2.
                game.Click("betCell[6]");
                game.Run(0.5f);
                Assert.Equal("list_game", SceneManager.GetActiveScene().name);
                game.Click("betCell[1]");
                game.Until(() => SceneManager.GetActiveScene().name == "Game_TLMNDL_V2", 5f, "the game's scene");
                Assert.Equal(500, Global._G.currentRoom.room.bet);
                Assert.Equal(1, Global._G.currentRoom.room.chipType);
                Assert.Contains(Global._G.currentRoom.users, u => u.id == Account(game, "player1").user.id);
                // Loading list_game directly reopens the same lobby's rooms, seen from its 100.000
                // bet cell and the TIẾN LÊN name.
                PlayerLoop.LoadScene("list_game");
                game.UntilShown("goldBetGroup/betCell/bet: 100.000");
                Assert.Contains("Canvas/hudGroup/gameName: TIẾN LÊN", PlayerLoop.Show());
            }
        }

        [Fact]
        public void BackGoesFromACasinoLobbyToTheLobbiesAndGamesThenLogsOutOnConfirmation()
        {
            using (Harness game = new Harness())
            {
                game.Start();
                game.LogIn("player1", "123456");
                OpenLobby(game, 0, "<icon_lobby_19>");
                game.UntilShown("topCell/name: Quốc Bảo");
                // The Xoc Dia lobby shows the two casino room buttons and the top list in place of
                // bet levels.
                Assert.Equal(new[] { "CHƠI ICASH", "CHƠI XU", "1.", "Minh Anh", "2.", "Quốc Bảo" }, Values("roomGroupIn"));
                Assert.Contains("Canvas/hudGroup/gameName: XÓC ĐĨA", PlayerLoop.Show());
                // Each back press empties one level: first the rooms, then the lobbies, and from
                // the games list it asks to log out.
                game.Click("btnBack");
                game.UntilShown("<icon_lobby_20>");
                Assert.Empty(PlayerLoop.Show("roomGroup"));
                game.Click("btnBack");
                game.UntilShown("<icon_game_2>");
                Assert.Empty(PlayerLoop.Show("lobbyGroup"));
                game.Click("btnBack");
                game.UntilShown("Bạn muốn đăng xuất?");
                // Btn_2 confirms. Main loads, and the saved username and password are gone, so
                // PlayerPrefs returns the "none" default.
                game.Click("Btn_2");
                game.Until(() => SceneManager.GetActiveScene().name == "Main", 5f, "Main");
                Assert.Equal("none", PlayerPrefs.GetString("username", "none"));
                Assert.Equal("none", PlayerPrefs.GetString("password", "none"));
            }
        }

        [Fact]
        public void ALobbyThePlayerCannotAffordIsRefusedWithTheToast()
        {
            using (Harness game = new Harness())
            {
                game.Start();
                game.LogIn("player2", "123456");
                // Balances are lowered on the server after login. The lobby request is then
                // refused with the error toast, no rooms appear and the three games stay listed.
                lock (game.server.sync)
                {
                    Account(game, "player2").user.gold = 50;
                    Account(game, "player2").user.koin = 500;
                }
                OpenLobby(game, 1, "<icon_lobby_7>");
                game.UntilShown("Có lỗi xảy ra! Vui lòng thử lại!");
                Assert.Empty(PlayerLoop.Show("roomGroup"));
                Assert.Equal(3, Values("gameContentGroup").Length);
            }
        }

        [Fact]
        public void SlotJackpotsCountUpWhenTheServerPushesThem()
        {
            using (Harness game = new Harness(seed: s => s.data["slotRooms"]["growEvery"] = 0.0))
            {
                game.Start();
                game.LogIn("player1", "123456");
                OpenLobby(game, 2, "<icon_lobby_18>");
                game.UntilShown("slotCell/jackpot: 50.000.000");
                Assert.Equal(new[] { "<icon_slot_1>", "500.000", "<icon_slot_2>", "5.000.000", "<icon_slot_3>", "50.000.000" }, Values("slotContent"));
                // Raising jackpot 1 to 550.000 makes its cell count up rather than jump: the first
                // new value shown is 501.000, and 550.000 is reached later.
                lock (game.server.sync) game.server.SetJackpot(1, 550000);
                game.Until(() => Values("slotContent")[1] != "500.000", 5f, "the count-up");
                Assert.Equal("501.000", Values("slotContent")[1]);
                game.UntilShown("slotCell/jackpot: 550.000");
            }
        }

        [Fact]
        public void SystemMessagesOpenTheAnnouncementAndScrollTheHeadlineAPushedOneFirst()
        {
            using (Harness game = new Harness())
            {
                game.Start();
                game.LogIn("player1", "123456");
                game.UntilShown("annouceTab/label: BẢO TRÌ");
                // On login the announcement popup lists its tabs in order, the third being BẢO
                // TRÌ, and annouceTab[1] shows that tab's content.
                Assert.Equal(new[] { "THÔNG BÁO", "CHÀO MỪNG", "BẢO TRÌ", "Chào mừng bạn đến với ElroVio! Chúc bạn chơi vui vẻ." }, Values("flash_annouce").Take(4));
                game.Click("annouceTab[1]");
                Assert.Contains("Canvas/flash_annouce/popup/ContentView: Hệ thống bảo trì lúc 2h sáng thứ Hai hàng tuần.", PlayerLoop.Show());
                game.UntilShown("headline/banner/text: Nạp thẻ hôm nay nhận thêm 20% iCash cho mọi giao dịch!");
                // A pushed headline is shown within 20 s, and 6 s later the earlier headline is
                // back.
                lock (game.server.sync) game.server.PushHeadline(new SystemMessage { title = "Sự kiện", content = "Sự kiện x2 iCash tối nay!" });
                game.UntilShown("headline/banner/text: Sự kiện x2 iCash tối nay!", 20f);
                game.Run(6f);
                Assert.Contains("Canvas/headline/banner/text: Nạp thẻ hôm nay nhận thêm 20% iCash cho mọi giao dịch!", PlayerLoop.Show());
                // Turning off ShowAnnouceOnStart and closing saves display as 0. Restart keeps the
                // preferences, the client reaches list_game without LogIn being called, and the
                // popup stays hidden.
                game.Click("ShowAnnouceOnStart");
                game.Click("ButtonClose");
                game.Run(1f);
                Assert.Equal(0, PlayerPrefs.GetInt("display", 1));
                game.Restart();
                game.Until(() => SceneManager.GetActiveScene().name == "list_game", 10f, "the lobby");
                game.UntilShown("headline/banner/text: Nạp thẻ");
                Assert.Empty(PlayerLoop.Show("flash_annouce"));
            }
        }

        [Fact]
        public void BadgesShowTheCountsAndHideAtZero()
        {
            using (Harness game = new Harness())
            {
                game.Start();
                game.LogIn("player1", "123456");
                game.UntilShown("messageCount/count: 2");
                Assert.Equal(new[] { "1", "3", "2" }, Values("botGroup"));
                lock (game.server.sync)
                {
                    // The counts are changed on the server's record under its lock. A fresh
                    // getUserMessageCount request then shows task count 4 in dailyCount, and
                    // botGroup again holds three values.
                    UserMessageCount count = game.server.MessageCount(Account(game, "player1"));
                    count.countAchi = 0;
                    count.countTask = 4;
                }
                TemplateWarpRequestBuilder.getUserMessageCount();
                game.UntilShown("dailyCount/count: 4");
                Assert.Equal(new[] { "4", "3", "2" }, Values("botGroup"));
            }
        }

        [Fact]
        public void WorldChatReachesEveryPlayerWithTheSendersOwnLineInItsColour()
        {
            using (Harness game = new Harness())
            {
                game.Start();
                game.LogIn("player1", "123456");
                using (Bot bot = Bot.LoggedIn(game.server, "player2"))
                {
                    game.Type("inputChat", "Chào cả nhà!");
                    game.Click("btnSendChat");
                    // The bot waits for the WORLD_CHAT_NOTIFICATION carrying the client's text.
                    // Its own GLOBAL_CHAT reply then follows in chatListView.
                    bot.Wait(f => f.notify && f.code == (int)WarpNotifyTypeCode.WORLD_CHAT_NOTIFICATION && (string)f.data["message"] == "Chào cả nhà!");
                    game.UntilShown("chatItem/ChatTxt: Chào cả nhà!");
                    bot.Send((int)WarpRequestTypeCode.GLOBAL_CHAT, new { message = "Có mình đây" });
                    game.UntilShown("chatItem/ChatTxt: Có mình đây");
                    // Lines alternate name and message, and the input reads [] after sending. The
                    // sender's own name is coloured (255, 200, 0) and other names are white.
                    Assert.Equal(new[] { "Minh Anh", "Chào cả nhà!", "Quốc Bảo", "Có mình đây" }, Values("chatListView/content"));
                    Assert.Equal("[]", Values("inputChat")[0]);
                    Assert.Equal((Color)new Color32(255, 200, 0, 255), PlayerLoop.Find("chatItem/NameTxt[0]").GetComponent<Text>().color);
                    Assert.Equal(Color.white, PlayerLoop.Find("chatItem/NameTxt[1]").GetComponent<Text>().color);
                    game.Click("btnShowChat");
                    game.Run(2f);
                    game.Type("inputChat", "Vào bàn thôi");
                    // Return in the input sends as well. A single 0.005 s step runs with the key
                    // pressed before the harness steps resume.
                    Input.Press(KeyCode.Return);
                    PlayerLoop.Step(0.005f);
                    game.UntilShown("chatItem/ChatTxt: Vào bàn thôi");
                }
            }
        }

        [Fact]
        public void ABalanceChangedByTheServerShowsItsPopupAndTheNewBalance()
        {
            using (Harness game = new Harness())
            {
                game.Start();
                game.LogIn("player1", "123456");
                game.UntilShown("<icon_game_3>");
                // The server credits 30.000 koin with type ADMIN. The popup names the amount, and
                // both the header and Global._G show 230.000, player1's 200.000 plus the credit.
                lock (game.server.sync) game.server.Credit(Account(game, "player1"), 0, 30000, (int)UpdateMoneyTypeCode.ADMIN);
                game.UntilShown("Tài khoản vừa nạp thành công 30.000 Xu từ hệ thống.");
                Assert.Contains("Canvas/hudGroup/koin: 230.000", PlayerLoop.Show());
                Assert.Equal(230000, Global._G.user.koin);
            }
        }

        [Fact]
        public void SettingsAreSavedOnCloseFeedbackNeedsADetailedTextAndTheFanpageOpens()
        {
            using (Harness game = new Harness())
            {
                game.Start();
                game.LogIn("player1", "123456");
                game.Click("btnSetting");
                game.Click("btnConfig");
                Assert.Equal(new[] { "CÀI ĐẶT", "(on)", "Âm thanh", "(on)" }, Values("popup_setting").Take(4));
                // Sound starts on. Toggling it and closing saves sound as 0 and display as 1, and
                // reopening shows it off.
                game.Click("toggleSound");
                game.Click("buttonClose");
                game.Run(1f);
                Assert.Equal(0, PlayerPrefs.GetInt("sound", 1));
                Assert.Equal(1, PlayerPrefs.GetInt("display", 0));
                game.Click("btnConfig");
                Assert.Contains("Canvas/popup_setting/popup/toggleSound: (off)", PlayerLoop.Show());
                game.Click("btnFeedBack");
                // Feedback is refused when empty and again for a short text. It is accepted once
                // typeGame is chosen and a longer text is typed, and the server then holds one
                // feedback of type GAME with that content.
                game.Click("ButtonSubmit");
                game.UntilShown("Bạn cần nhập đầy đủ thông tin");
                game.Type("inputFeedback", "Lỗi quá");
                game.Click("ButtonSubmit");
                game.UntilShown("Vui lòng mô tả chi tiết hơn thông tin");
                game.Click("typeGame");
                game.Type("inputFeedback", "Bàn Tiến lên bị treo khi đánh đôi hai");
                game.Click("ButtonSubmit");
                game.UntilShown("Gửi phản hồi thành công!");
                Assert.Equal(FeedbackType.GAME, (FeedbackType)game.server.feedbacks.Single().type);
                Assert.Equal("Bàn Tiến lên bị treo khi đánh đôi hai", game.server.feedbacks.Single().content);
                // The fanpage button opens Global._G.fanpage, checked as the last entry in
                // Application.openedURLs.
                game.Click("btnFanpage");
                Assert.Equal(Global._G.fanpage, Application.openedURLs.Last());
            }
        }
    }
}
