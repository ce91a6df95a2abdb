/*
 * Drives the game from its Main scene through Harness against the in-process GameServer, and
 * checks what PlayerLoop.Show reports. Each test disposes its Harness through using, and calls
 * Start or LoadScene before any click. The tests cover start-up configuration, the version gate,
 * username and password login, saved login across Restart, quick play keyed by device id, Facebook
 * login keyed by its id, keep-alives with a server stop, and an unknown session id. Restart starts
 * the client again against the same server, so accounts made in one run can be found in the next.
 */
using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Start-up and the ways into the game, from the Main scene against the server stand-in.
    /// </summary>
    public class LoginTests
    {
        /// <summary>
        /// Loads Main directly instead of calling game.Start. With the default seed, the build must
        /// be accepted: no update prompt, location VN, not under review, and an API token within 5
        /// seconds.
        /// </summary>
        [Fact]
        public void StartUpShowsTheVersionConfigurationAndGetsAToken()
        {
            using (Harness game = new Harness())
            {
                PlayerLoop.LoadScene("Main");
                // Waiting for the hotline label gives start-up time to apply the server
                // configuration before the version label and the Global flags are read.
                game.UntilShown("Hotline: 1900 6868");
                Assert.Contains("Canvas/version: ElroVio 1.0.5 - S287h", PlayerLoop.Show());
                Assert.Equal("VN", Global._G.location);
                Assert.False(Global._G.underReview);
                // Until polls the condition for up to 5 seconds. The last argument names what was
                // awaited.
                game.Until(() => TemplateWarpClient._wc.apiToken != null, 5f, "the API token");
                // With the default supported versions the update prompt (CẬP NHẬT) must never
                // appear.
                Assert.DoesNotContain(PlayerLoop.Show(), l => l.Contains("CẬP NHẬT"));
            }
        }

        /// <summary>
        /// Runs once per InlineData, each time with supported_versions replaced by a one-element
        /// array. The build shows 1.0.5, below both 2.0.0 and the shorter 1.1.
        /// </summary>
        [Theory]
        [InlineData("2.0.0")]
        [InlineData("1.1")]
        public void AVersionBelowEverySupportedOneAsksForTheUpdate(string supported)
        {
            using (Harness game = new Harness(seed: s => s.data["version"]["supported_versions"] = new JsonArray(supported)))
            {
                PlayerLoop.LoadScene("Main");
                game.UntilShown("CẬP NHẬT");
                // A complete login attempt behind the update prompt must not leave Main, even
                // after a further second of play.
                game.Click("btnShowLogin");
                game.Type("textLoginUsername", "player1");
                game.Type("textLoginPassword", "123456");
                game.Click("btn_login");
                game.Run(1f);
                Assert.Equal("Main", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
            }
        }

        /// <summary>
        /// Clicking login with both fields empty gives the missing-fields message, and a wrong
        /// password gives the failure popup numbered (1). Btn_1 on that popup is clicked before the
        /// real login, whose HUD must show player1's name, "ID: " with the id, and the seeded 50000
        /// gold and 200000 koin with dot group separators.
        /// </summary>
        [Fact]
        public void LoginNeedsBothFieldsRefusesAWrongPasswordAndOpensTheLobby()
        {
            using (Harness game = new Harness())
            {
                game.Start();
                game.Click("btnShowLogin");
                game.Click("btn_login");
                game.UntilShown("Bạn cần nhập tên đăng nhập, mật khẩu");
                game.Type("textLoginUsername", "player1");
                game.Type("textLoginPassword", "wrong");
                game.Click("btn_login");
                game.UntilShown("Đăng nhập thất bại, kiểm tra lại thông tin và thử lại (1)");
                game.Click("Btn_1");
                game.LogIn("player1", "123456");
                Assert.Contains("Canvas/hudGroup/displayName: Minh Anh", PlayerLoop.Show());
                Assert.Contains("Canvas/hudGroup/userId: ID: " + Global._G.user.id, PlayerLoop.Show());
                Assert.Contains("Canvas/hudGroup/gold: 50.000", PlayerLoop.Show());
                Assert.Contains("Canvas/hudGroup/koin: 200.000", PlayerLoop.Show());
            }
        }

        /// <summary>
        /// LogIn leaves saveLogin as it is, so the first Restart logs in by itself and reaches
        /// list_game within 10 seconds. The second pass clicks saveLogin before logging in, and
        /// after that Restart the client must stay on Main.
        /// </summary>
        [Fact]
        public void ASavedLoginLogsInByItselfOnTheNextStartUntilSaveLoginIsUnchecked()
        {
            using (Harness game = new Harness())
            {
                game.Start();
                game.LogIn("player2", "123456");
                game.Restart();
                game.UntilShown("Đang tự động đăng nhập");
                game.Until(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "list_game", 10f, "the lobby");
                game.UntilShown("Quốc Bảo");
                // Loading Main again returns to the login screen so that saveLogin can be toggled.
                PlayerLoop.LoadScene("Main");
                game.UntilShown("Hotline: 1900 6868");
                game.Click("btnShowLogin");
                game.Click("saveLogin");
                game.LogIn("player2", "123456");
                game.Restart();
                // Checked right after Restart, then again after 3 seconds of play, so a delayed
                // auto-login would also fail the test.
                Assert.DoesNotContain(PlayerLoop.Show(), l => l.Contains("Đang tự động đăng nhập"));
                game.Run(3f);
                Assert.Equal("Main", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
            }
        }

        /// <summary>
        /// The server must record the client's device id on the account that quick play creates.
        /// </summary>
        [Fact]
        public void QuickPlayKeepsOneAccountForThisDevice()
        {
            using (Harness game = new Harness())
            {
                game.Start();
                game.Click("btn_quickplay");
                game.Until(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "list_game", 10f, "the lobby");
                int first = Global._G.user.id;
                Assert.Equal(EngineSettings.deviceId, game.server.accounts[first].deviceId);
                // Appending to prefsPath gives the next run a different preferences file. Only the
                // device id is shared, so the same account id must come back from that alone.
                EngineSettings.prefsPath += ".other";
                game.Restart();
                game.Click("btn_quickplay");
                game.Until(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "list_game", 10f, "the lobby");
                Assert.Equal(first, Global._G.user.id);
            }
        }

        /// <summary>
        /// The first Facebook login must create exactly one account carrying
        /// EngineSettings.facebookUserId. After a Restart with fresh preferences, the same id must
        /// find that account again.
        /// </summary>
        [Fact]
        public void FacebookLoginMakesThenFindsTheAccountOfThatId()
        {
            using (Harness game = new Harness())
            {
                game.Start();
                game.Click("btn_facebook");
                game.Until(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "list_game", 10f, "the lobby");
                Assert.Equal(EngineSettings.facebookUserId, Global._G.user.faceBookId);
                int id = Global._G.user.id;
                Assert.Single(game.server.accounts.Values, a => a.user.faceBookId == EngineSettings.facebookUserId);
                EngineSettings.prefsPath += ".other";
                game.Restart();
                game.Click("btn_facebook");
                game.Until(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "list_game", 10f, "the lobby");
                Assert.Equal(id, Global._G.user.id);
            }
        }

        /// <summary>
        /// After 20 seconds of play the channel is still connected and at most one keep-alive is
        /// unanswered.
        /// </summary>
        [Fact]
        public void KeepAlivesAreAnsweredAndAStoppedServerSendsThePlayerBackToMain()
        {
            using (Harness game = new Harness())
            {
                game.Start();
                game.LogIn("player1", "123456");
                game.Run(20f);
                Assert.True(WarpChannel.Channel.isConnected);
                Assert.True(TemplateWarpClient._wc.countPendingKeepAlives <= 1);
                // Stopping the server must bring up the lost-connection popup, then Main with that
                // message still on screen.
                game.server.Stop();
                game.UntilShown("Mất kết nối với máy chủ, Vui lòng kiểm tra lại đường truyền");
                game.Run(1f);
                Assert.Equal("Main", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
                Assert.Contains(PlayerLoop.Show(), l => l.Contains("Mất kết nối với máy chủ"));
            }
        }

        /// <summary>
        /// Replaces the session id with a value the server never issued, then sends getUserInfo
        /// straight through the request builder. The reply must raise the session-expired popup and
        /// send the player back to Main.
        /// </summary>
        [Fact]
        public void ARequestWithAnUnknownSessionEndsInTheSessionExpiredPopup()
        {
            using (Harness game = new Harness())
            {
                game.Start();
                game.LogIn("player1", "123456");
                WarpConfig.session_id = 12345;
                TemplateWarpRequestBuilder.getUserInfo(new userRequest { userId = Global._G.user.id });
                game.UntilShown("Phiên làm việc hết hạn, Vui lòng đăng nhập lại");
                game.Run(1f);
                Assert.Equal("Main", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
                Assert.Contains(PlayerLoop.Show(), l => l.Contains("Phiên làm việc hết hạn"));
            }
        }
    }
}
