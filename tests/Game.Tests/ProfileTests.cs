/*
 * Walks the user-info popup, the ranking scene and the usercp scene with a logged-in Harness. Each
 * test checks shown text, Global._G's client state and the server's stored accounts. LoggedIn
 * fills Global._G.listLobby after login; rows that send the player to a lobby are checked against
 * it. Some tests change server data under server.sync before clicking, and the ranking tests check
 * which lists are fetched again and which are shown as already loaded.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The user-info popup, update info, change password, the ranking scene and the usercp screen.
    /// </summary>
    public class ProfileTests
    {
        /// <summary>
        /// The lobby list the lobby screen keeps from LIST_LOBBIES, which the popup's rows look their lobby up in.
        /// </summary>
        static void KnowLobbies()
        {
            // Each 'id NAME' pair becomes a Lobby under gameId 2, so '9 PHOM' gives id 9 named
            // PHOM.
            Global._G.listLobby = new RootLobby { lobbies = "7 TLMNDL,25 TLMNDL_SOLO,9 PHOM,26 PHOM_SOLO,16 SAM,27 SAM_SOLO,11 BACAY,17 BACAY_GA,15 LIENG,13 MAUBINH,19 XOCDIA,20 BAUCUA"
                .Split(',').Select(p => new Lobby { id = int.Parse(p.Split(' ')[0]), gameId = 2, name = p.Split(' ')[1] }).ToList() };
        }

        /// <summary>
        /// The lobby list is set only after LogIn returns, and the caller disposes the harness.
        /// </summary>
        static Harness LoggedIn(string userName)
        {
            Harness game = new Harness();
            game.Start();
            game.LogIn(userName, "123456");
            KnowLobbies();
            return game;
        }

        [Fact]
        public void ThePopupShowsInfoStatsAndAchievementsPaysAFinishedOneAndSendsAnUnfinishedOneToItsLobby()
        {
            using (Harness game = LoggedIn("player1"))
            {
                game.Click("avatarGroup");
                Assert.Contains("Canvas/popup_userInfo/window/infoGroup/displayName: Minh Anh", PlayerLoop.Show());
                // asserts1 shows 200.000, the starting koin that the reward claim below raises.
                Assert.Contains("Canvas/popup_userInfo/window/infoGroup/asserts1: 200.000", PlayerLoop.Show());
                game.Click("tabStat");
                game.UntilShown("statCell/gameName: Tiến lên miền Nam");
                // A stat row shows the lobby icon, three badges, the game name and three numbers,
                // read as the text after ': ' of each line.
                Assert.Equal(new[] { "<icon_lobby_7>", "<1_4>", "<2_4>", "<3_4>", "Tiến lên miền Nam", "520", "300", "7" },
                    PlayerLoop.Show("contentStat/statCell[0]").Select(l => l.Split(": ")[1]));
                game.Click("btnClose");
                game.Click("btnAchievement");
                game.UntilShown("achieveCell/content: Thắng 50 ván Tiến lên miền Nam");
                Assert.Contains("Canvas/popup_userInfo/window/achiGroup/contentAchi/achieveCell/actualText: 50/50", PlayerLoop.Show());
                Assert.Contains("Canvas/popup_userInfo/window/achiGroup/contentAchi/achieveCell/button/btnText: NHẬN", PlayerLoop.Show());
                game.Click("achieveCell/button[0]");
                // A finished achievement pays 5.000 Xu and 1.000 iCash: the client's gold goes
                // 50000 + 1000 = 51000 and koin 200000 + 5000 = 205000.
                game.UntilShown("Nhận thưởng thành công. Phần thưởng là 5.000 Xu - 1.000 iCash");
                Assert.Equal(51000, Global._G.user.gold);
                Assert.Equal(205000, Global._G.user.koin);
                // An unfinished achievement's button sends the player to its lobby: row 2 sets
                // lobbyId 9 and lobbyName PHOM, as KnowLobbies lists them.
                game.Click("achieveCell/button[2]");
                Assert.Equal(9, Global._G.lobbyId);
                Assert.Equal("PHOM", Global._G.lobbyName);
                game.Click("achieveCell/button[1]");
                // Single throws unless lobbyId is listed exactly once, so this also checks that
                // row 1 picks a listed lobby.
                Assert.Equal(Global._G.listLobby.lobbies.Single(l => l.id == Global._G.lobbyId).name, Global._G.lobbyName);
                // With the second daily mission's zoneId set to -1 on the server, its button must
                // still leave lobbyName matching a listed lobby.
                lock (game.server.sync) game.server.data["profile"]["dailyMissions"][1]["zoneId"] = -1;
                game.Click("btnClose");
                game.Click("btnDailyQuest");
                game.UntilShown("contentQuest/achieveCell/button/btnText: ĐI ĐẾN");
                game.Click("contentQuest/achieveCell/button[1]");
                Assert.Equal(Global._G.listLobby.lobbies.Single(l => l.id == Global._G.lobbyId).name, Global._G.lobbyName);
            }
        }

        [Fact]
        public void AStatRowWithTwoAchievementsShowsTwoBadgesInThePopupAndInUsercp()
        {
            using (Harness game = LoggedIn("player1"))
            {
                // Removing the third badge of player1's lobby-9 stats leaves two. After skipping
                // the row's first line, the next three lines are two badges and the game name, and
                // usercp lists the same stats.
                lock (game.server.sync) game.server.data["profile"]["stats"]["player1"]["9"]["archs"].AsArray().RemoveAt(2);
                game.Click("avatarGroup");
                game.Click("tabStat");
                game.UntilShown("statCell/gameName: Bầu cua");
                string[] row = PlayerLoop.Show("contentStat/statCell[1]").Select(l => l.Split("statCell/")[1]).ToArray();
                Assert.Equal(new[] { "statIcon1: <1_2>", "statIcon2: <2_1>", "gameName: Phỏm" }, row.Skip(1).Take(3));
                PlayerLoop.LoadScene("usercp");
                game.UntilShown("Canvas/tabInfo/contentStat/statCell/gameName: Bầu cua");
            }
        }

        [Fact]
        public void ARewardIsPaidOnceAndASecondClaimIsAlreadyTaken()
        {
            using (Harness game = LoggedIn("player1"))
            {
                game.Click("btnDailyQuest");
                game.UntilShown("questGroup/contentQuest/achieveCell/button/btnText: NHẬN");
                // Two clicks are made back to back. The server pays the 2.000 Xu once and answers
                // the second with the already-claimed message, so koin is 200000 + 2000 = 202000
                // on client and server.
                PlayerLoop.Click("questGroup/contentQuest/achieveCell/button[0]");
                PlayerLoop.Click("questGroup/contentQuest/achieveCell/button[0]");
                game.UntilShown("Nhận thưởng thành công. Phần thưởng là 2.000 Xu");
                game.UntilShown("Bạn đã nhận thưởng");
                Assert.Equal(202000, Global._G.user.koin);
                Assert.Equal(202000, game.server.accounts[Global._G.user.id].user.koin);
                game.Until(() => !PlayerLoop.Show().Any(l => l.Contains("NHẬN")), 5f, "the claimed quest's button to go");
            }
        }

        [Fact]
        public void AnotherPlayersProfileFromTheRankingOffersAddThenDeleteFriend()
        {
            using (Harness game = LoggedIn("player1"))
            using (Bot other = Bot.LoggedIn(game.server, "player2"))
            {
                game.Click("btnRanking");
                game.UntilShown("topUserCell/displayName: Quốc Bảo");
                game.Click("contentTopUser/topUserCell[1]");
                game.UntilShown("infoGroup/displayName: Quốc Bảo");
                // Another player's profile hides the update button and the achievement tab.
                Assert.DoesNotContain(PlayerLoop.Show(), l => l.Contains("btnUpdate") || l.Contains("tabAchi"));
                game.Click("btnClose");
                game.Click("contentTopUser/topUserCell[1]");
                game.UntilShown("infoGroup/displayName: Quốc Bảo");
                game.Click("btnAddFriend");
                game.UntilShown("Kết bạn thành công");
                game.Run(1f);
                Assert.DoesNotContain(PlayerLoop.Show(), l => l.Contains("Kết bạn thất bại"));
                // The bot asks the server about player1 and gets isFriend true. Deleting later
                // leaves the bot's account with no friends.
                Assert.True((bool)other.Request((int)WarpRequestTypeCode.GET_USER_INFO, new { userId = Global._G.user.id }).data["isFriend"]);
                game.Click("contentTopUser/topUserCell[1]");
                game.UntilShown("btnDeleteFriend/label: XÓA BẠN");
                game.Click("btnDeleteFriend");
                game.UntilShown("Xóa bạn thành công");
                Assert.Empty(game.server.FriendsOf(other.userId));
            }
        }

        [Fact]
        public void UpdateInfoRefusesEmptyFieldsAndABadNameThenStoresAndShowsTheNewInfo()
        {
            using (Harness game = LoggedIn("player1"))
            {
                game.Click("btnUsercp");
                game.Click("btnUpdate");
                game.Click("btnSaveInfo");
                game.UntilShown("Bạn cần nhập đầy đủ thông tin");
                game.Type("textMobile", "912345678");
                game.Type("textPassport", "12345");
                game.Type("textAccount", "Bo");
                game.Click("btnSaveInfo");
                // A two-letter name breaks the 4 to 25 character rule, and nothing is saved until
                // it is replaced.
                game.UntilShown("Tên hiển thị phải từ 4 đến 25 ký tự");
                game.Type("textAccount", "Anh Minh");
                game.Click("updateGroup/gender/male");
                game.Click("btnSaveInfo");
                game.UntilShown("Thay đổi thông tin cá nhân thành công");
                game.UntilShown("infoGroup/displayName: Anh Minh");
                UserData u = game.server.accounts[Global._G.user.id].user;
                // Choosing male stores gender 1, and the update leaves the server's contact email
                // as it was.
                Assert.Equal(new[] { "912345678", "12345", "1" }, new[] { u.mobile, u.passport.ToString(), u.gender.ToString() });
                Assert.Equal("player@mail.example", (string)game.server.contacts[u.id]["email"]);
                Assert.Equal("912345678", Global._G.user.mobile);
                game.Click("btnUpdate");
                game.Type("textMobile", "01234567890");
                game.Type("textPassport", "12a");
                game.Click("btnSaveInfo");
                // A passport with a letter is refused. Once it is fixed, the 11-digit mobile is
                // saved and reaches the client's user within 15 seconds.
                game.UntilShown("Số CMND không hợp lệ");
                game.Type("textPassport", "12345");
                game.Click("btnSaveInfo");
                game.Until(() => Global._G.user.mobile == "01234567890", 15f, "the new mobile number");
            }
        }

        [Fact]
        public void ChangePasswordChecksTheFieldsAndTheOldPasswordThenTheNewOneLogsIn()
        {
            using (Harness game = LoggedIn("player2"))
            {
                game.Click("btnUsercp");
                // Each try is old, new and repeated password plus the message expected. The tries
                // are empty fields, a mismatched repeat, a wrong old password, new equal to old,
                // and 3 characters outside 4 to 12; the last try succeeds.
                string[][] tries = { new[] { "", "", "", "Bạn cần nhập đầy đủ thông tin" }, new[] { "123456", "abcd", "abce", "Mật khẩu mới và mật khẩu nhập lại khác nhau" },
                    new[] { "111111", "abcd", "abcd", "Mật khẩu cũ không đúng" }, new[] { "123456", "123456", "123456", "không được trùng với mật khẩu cũ" },
                    new[] { "123456", "abc", "abc", "Mật khẩu phải từ 4 đến 12 kí tự" }, new[] { "123456", "newpass1", "newpass1", "Đổi mật khẩu thành công" } };
                foreach (string[] t in tries)
                {
                    game.Run(0.6f);
                    game.Click("btnChangePass");
                    game.Type("textOldPass", t[0]);
                    game.Type("textNewPass", t[1]);
                    game.Type("textRePass", t[2]);
                    game.Click("btnSavePass");
                    game.UntilShown(t[3]);
                }
                using (Bot bot = new Bot(game.server))
                {
                    // A new bot logging in as player2 gets FAIL with the old password and 0 with
                    // the new one, so the change reached the server.
                    foreach (string password in new[] { "123456", "newpass1" })
                        Assert.Equal(password == "123456" ? (int)MessageID.FAIL : 0,
                            bot.Request((int)WarpRequestTypeCode.AUTH, new { username = "player2", password = password, loginType = (int)LoginType.USER_PASS }).result);
                }
            }
        }

        [Fact]
        public void TheRankingLoadsEachListOnceShowsTheOwnPositionAndGoesBack()
        {
            using (Harness game = LoggedIn("player2"))
            {
                game.Click("btnRanking");
                game.UntilShown("Canvas/myPosition/displayName: Quốc Bảo");
                Assert.Contains("Canvas/myPosition/position: <stt_2>", PlayerLoop.Show());
                Assert.Contains("Canvas/contentTopUser/topUserCell/gold: 50.000 iCash", PlayerLoop.Show());
                // Raising player1's stored gold to 90000 after the first list has loaded shows
                // which lists are fetched again.
                lock (game.server.sync) game.server.FindAccount(a => a.user.userName == "player1").user.gold = 90000;
                // A second tab clicked while the first is loading gets the don't-switch-tab
                // notice; only tab 2's list, at Level 7, appears.
                Assert.True(PlayerLoop.Click("titleCell[2]") && PlayerLoop.Click("titleCell[4]"));
                game.UntilShown("Đang xử lý dữ liệu, vui lòng không chuyển tab");
                game.UntilShown("topUserCell/gameGroup/level: Level 7");
                Assert.Contains("Canvas/myPosition/position: <stt_2>", PlayerLoop.Show());
                Assert.Contains("Canvas/myPosition/gameGroup/level: Level 5", PlayerLoop.Show());
                game.Click("titleCell[0]");
                game.Run(1f);
                // Tab 0 was loaded before the change and is shown again without 90.000. Tab 1,
                // loaded for the first time, shows it.
                Assert.DoesNotContain(PlayerLoop.Show(), l => l.Contains("90.000"));
                game.Click("titleCell[1]");
                game.UntilShown("topUserCell/gold: 90.000 iCash");
                game.Click("titleCell[4]");
                game.UntilShown("topUserCell/gameGroup/level: Level 2");
                game.Click("btnBack");
                game.Until(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "list_game", 5f, "the lobby");
            }
        }

        [Fact]
        public void OwnBadgesOnAGameTabShowTheirLevelAndAClickShowsOneToastOfThatTab()
        {
            using (Harness game = LoggedIn("player1"))
            {
                game.Click("btnRanking");
                game.UntilShown("Canvas/myPosition/displayName: Minh Anh");
                // Going to tab 2, then 4, then back to 2 shows player1's own level for each tab:
                // 7, 2 and 7 again.
                foreach (string tab in new[] { "titleCell[2]/Level 7", "titleCell[4]/Level 2", "titleCell[2]/Level 7" })
                {
                    game.Click(tab.Split('/')[0]);
                    game.UntilShown("Canvas/myPosition/gameGroup/level: " + tab.Split('/')[1]);
                }
                Assert.Equal(new[] { "<1_4>", "<2_4>", "<3_4>" }, PlayerLoop.Show("myPosition/gameGroup").Skip(2).Select(l => l.Split(": ")[1]));
                Assert.Contains("Canvas/contentTopUser/topUserCell/gameGroup/achi3: <3_4>", PlayerLoop.Show());
                game.Click("myPosition/gameGroup/achi1");
                // Clicking the first own badge shows exactly one toast with that tab's badge text,
                // even though tab 2 was visited twice.
                Assert.Equal(new[] { "Cao thủ số trận thắng\\nCấp độ \"Chuyên nghiệp\"" }, PlayerLoop.Show("toastArea").Where(l => l.Contains("Cao thủ")).Select(l => l.Split(": ")[1]));
            }
        }

        [Fact]
        public void UsercpShowsInfoAndStatsPicksAnAvatarAndOpensUpdateAndChangePassword()
        {
            using (Harness game = LoggedIn("player1"))
            {
                PlayerLoop.LoadScene("usercp");
                game.UntilShown("Canvas/tabInfo/userId: ID:" + Global._G.user.id);
                game.UntilShown("Canvas/tabInfo/contentStat/statCell/gameName: Tiến lên miền Nam");
                Assert.Contains("Canvas/tabInfo/chip: 200.000", PlayerLoop.Show());
                // Picking avatar cell 3 stores "f3" on client and server, and the info tab then
                // shows it.
                game.Click("titleAva");
                game.Click("avaCell[3]");
                game.Until(() => Global._G.user.avatar == "f3", 5f, "the new avatar");
                Assert.Equal("f3", game.server.accounts[Global._G.user.id].user.avatar);
                game.Click("titleInfo");
                game.UntilShown("Canvas/tabInfo/avaGroup: <f3>");
                game.Click("btnUpdate");
                // The update form opens with the current display name already in textAccount.
                Assert.Contains("Canvas/updateGroup/textAccount: [Minh Anh]", PlayerLoop.Show());
                game.Click("btnCloseInfo");
                game.Run(1f);
                game.Click("btnChangePass");
                Assert.Contains("Canvas/changepassGroup/txtTitle: THAY ĐỔI MẬT KHẨU", PlayerLoop.Show());
            }
        }
    }
}
