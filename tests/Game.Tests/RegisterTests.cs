/*
 * Drives the Main scene through a Harness to test account registration and password recovery
 * against the harness server, then loads the Facebook sample menus scene on its own. Register and
 * Send are step helpers that type into named input fields and click a submit button. Each server
 * test calls Start, then alternates one action with an UntilShown on the message expected next.
 * The assertions check both the UI text and the account records the server holds, so changing
 * either side's wording or storage breaks these tests.
 */
using System.Linq;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Registering and recovering a password from the Main scene over the HTTP API, and the Facebook sample menus.
    /// </summary>
    public class RegisterTests
    {
        /// <summary>
        /// Types all four fields on every call, the mobile as an empty string by default, then
        /// submits. It assumes the registration form is already open, so callers click btn_register
        /// first.
        /// </summary>
        static void Register(Harness game, string userName, string password, string repassword, string mobile = "")
        {
            game.Type("textRegUsername", userName);
            game.Type("textRegPassword", password);
            game.Type("textRegRepassword", repassword);
            game.Type("textRegMobile", mobile);
            game.Click("btn_registerM");
        }

        /// <summary>
        /// Reopens the login panel and its forgot-password form on every call and pauses with
        /// Run(1f) before typing account and mobile and sending.
        /// </summary>
        static void Send(Harness game, string account, string mobile)
        {
            game.Click("btnShowLogin");
            game.Click("btn_forgotPassword");
            game.Run(1f);
            game.Type("textAccount", account);
            game.Type("textMobile", mobile);
            game.Click("btnSend");
        }

        [Fact]
        public void RegisterChecksTheFieldsThenTheServerAndThePopupLogsTheNewAccountIn()
        {
            using (Harness game = new Harness())
            {
                game.Start();
                game.Click("btn_register");
                // The checks are expected in this order: all fields empty, then a password
                // mismatch, then a user name that already exists (player1), and finally success.
                Register(game, "", "", "");
                game.UntilShown("Bạn cần nhập tên đăng nhập, mật khẩu và nhập lại mật khẩu");
                Register(game, "minhtri88", "abc123", "abc124");
                game.UntilShown("Mật khẩu và nhập lại mật khẩu phải giống nhau");
                Register(game, "player1", "abc123", "abc123");
                game.UntilShown("Tài khoản đã tồn tại, hãy đăng ký tài khoản khác");
                // Only this attempt succeeds, and the mobile typed here is what the assertion
                // below reads back from the server account.
                Register(game, "minhtri88", "abc123", "abc123", "0912345678");
                game.UntilShown("Bạn đã đăng ký tài khoản đầu tiên trên thiết bị này");
                // Btn_1 on the first-account popup logs the new account in. The wait needs both
                // the list_game scene and the matching user name, within 10f.
                game.Click("Btn_1");
                game.Until(() => SceneManager.GetActiveScene().name == "list_game" && Global._G.user.userName == "minhtri88", 10f, "the lobby");
                Assert.Equal("0912345678", game.server.accounts[Global._G.user.id].user.mobile);
                // After Restart the game must reach the lobby as minhtri88 again with no login
                // step, which is what the wait message calls the saved login.
                game.Restart();
                game.Until(() => SceneManager.GetActiveScene().name == "list_game" && Global._G.user.userName == "minhtri88", 10f, "the saved login");
            }
        }

        [Fact]
        public void ForgotPasswordChecksTheFieldsThenTheAccountAndItsMobile()
        {
            // The seed callback adds lananh2 with a mobile before the game starts. player1 exists
            // as well but, as the later refusal expects, has no mobile.
            using (Harness game = new Harness(seed: s => s.NewAccount("lananh2", "abc123").user.mobile = "0912345678"))
            {
                game.Start();
                Send(game, "", "");
                game.UntilShown("Bạn cần nhập số điện thoại và tên đăng nhập để lấy lại tài khoản");
                // These lines retype into the form still open from the previous Send instead of
                // reopening it. A five-digit mobile must give the invalid-number message.
                game.Type("textAccount", "lananh2");
                game.Type("textMobile", "09123");
                game.Click("btnSend");
                game.UntilShown("Số điện thoại không hợp lệ");
                game.Type("textAccount", "khongco99");
                game.Type("textMobile", "0912345678");
                game.Click("btnSend");
                game.UntilShown("Không tồn tại người sử dụng, Vui lòng thử lại");
                // The server outcomes come in this order: an account without a mobile, a wrong
                // mobile, then the pair seeded above.
                Send(game, "player1", "0912345678");
                game.UntilShown("Không có số điện thoại, yêu cầu bị từ chối");
                Send(game, "lananh2", "0987654321");
                game.UntilShown("Số điện thoại không đúng, vui lòng thử lại");
                Send(game, "lananh2", "0912345678");
                game.UntilShown("Gửi yêu cầu thành công");
            }
        }

        [Fact]
        public void ATokenTheApiDidNotIssueIsRefused()
        {
            using (Harness game = new Harness())
            {
                game.Start();
                // Waits until the client holds a token, then swaps in one the server never issued.
                // Both register and recovery must then fail with connection errors, and register's
                // message carries (100).
                game.Until(() => TemplateWarpClient._wc.apiToken != null, 5f, "the API token");
                TemplateWarpClient._wc.apiToken = "madeup";
                game.Click("btn_register");
                Register(game, "minhtri88", "abc123", "abc123");
                game.UntilShown("Kết nối thất bại, Vui lòng thử lại (100)");
                Send(game, "player1", "0912345678");
                game.UntilShown("Kết nối thất bại, vui lòng thử lại");
                // The refused registration must not have created an account.
                Assert.Null(game.server.FindAccount(a => a.user.userName == "minhtri88"));
            }
        }

        [Fact]
        public void AFailedTokenRequestRegistersNothing()
        {
            using (Harness game = new Harness())
            {
                game.Start();
                game.Until(() => TemplateWarpClient._wc.apiToken != null, 5f, "the API token");
                // Changing the server key and clearing the cached token makes the client ask for a
                // new token, and that request fails. Registration must then show the generic
                // connection error.
                game.server.data["api"]["key"] = "changed";
                TemplateWarpClient._wc.apiToken = null;
                game.Click("btn_register");
                Register(game, "minhtri88", "abc123", "abc123");
                game.UntilShown("Kết nối thất bại, vui lòng thử lại");
                Assert.Null(game.server.FindAccount(a => a.user.userName == "minhtri88"));
            }
        }

        [Fact]
        public void TheSampleMenusLogAnAppEventAndHandTheAppLinkToHandleResult()
        {
            // startServer: false because this scene uses no game server. LoadScene takes the place
            // of Start, and Step runs after each load and click before the shown text is read.
            using (Harness game = new Harness(startServer: false))
            {
                PlayerLoop.LoadScene("FacebookMenus");
                game.Step();
                game.Click("Log FB App Event");
                game.Step();
                Assert.Contains("AppEvents/Status: Logged FB.AppEvent", PlayerLoop.Show());
                // FB.LoggedAppEvents keeps the logged events, and the last one must be
                // UnlockedAchievement.
                Assert.Equal(AppEventName.UnlockedAchievement, FB.LoggedAppEvents.Last().Name);
                game.Click("Get App Link");
                game.Step();
                // One line must report a successful app-link response and contain a link built
                // from FB.AppId.
                Assert.Contains(PlayerLoop.Show(), l => l.StartsWith("AppLinks/LastResponse: Success Response:") && l.Contains("https://fb.me/" + FB.AppId));
            }
        }
    }
}
