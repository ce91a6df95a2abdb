/*
 * Tests the lobby popups that pay out or show rewards: gift codes, announcements, daily login and
 * cash-out. Each test starts from PaymentTests.Lobby, with player1 already in the lobby. It then
 * checks three things together: the popup messages, the gold shown in the HUD, and the gold stored
 * in the server account, read through PaymentTests.Gold. The expected totals imply that player1
 * starts with 50.000 gold and 200.000 koin, and each amount below is worked from that starting
 * point plus the reward the server's data grants.
 */
using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The lobby's gift code, announcement, daily login and cash-out popups.
    /// </summary>
    public class RewardTests
    {
        [Fact]
        public void AGoodGiftCodePaysItsRewardAndClosesThePopupAfterAnEmptyAndAnUnknownOne()
        {
            using (Harness game = PaymentTests.Lobby("player1"))
            {
                // The first send has an empty code and the second an unknown one. btnGiftCode is
                // clicked again before CHAOBAN, so the successful send comes from a freshly opened
                // popup.
                game.Click("btnGiftCode");
                game.Click("btnSend");
                game.UntilShown("Giftcode không được trống");
                game.Type("giftCode", "SAIMA");
                game.Click("btnSend");
                game.UntilShown("Xin lỗi hệ thống không nhận diện được giftcode");
                game.Click("btnGiftCode");
                game.Type("giftCode", "CHAOBAN");
                game.Click("btnSend");
                game.UntilShown("Nhận thưởng thành công 20.000 iCash từ Giftcode!");
                // After Run(1f) the popup must be closed. Both the HUD and the server must hold
                // 50.000 + 20.000 = 70.000.
                game.Run(1f);
                Assert.Empty(PlayerLoop.Show("popup_giftcode"));
                Assert.Contains("Canvas/hudGroup/gold: 70.000", PlayerLoop.Show());
                Assert.Equal(70000, PaymentTests.Gold(game, "player1"));
            }
        }

        [Fact]
        public void AGiftCodeUsedTwiceIsRefusedTheSecondTime()
        {
            using (Harness game = PaymentTests.Lobby("player1"))
            {
                // XU100K pays koin rather than gold, taking it from 200000 to 300000.
                game.Click("btnGiftCode");
                game.Type("giftCode", "XU100K");
                game.Click("btnSend");
                game.UntilShown("Nhận thưởng thành công 100.000 Xu từ Giftcode!");
                game.Click("btnGiftCode");
                // Nothing is typed before this send, yet the expected message is already-used
                // rather than empty. The field must therefore still hold XU100K.
                game.Click("btnSend");
                game.UntilShown("Giftcode đã được sử dụng");
                Assert.Equal(300000, Global._G.user.koin);
            }
        }

        [Fact]
        public void AnnouncementTabsLoadOnceAndOpenATextsDetailOrALinksAddress()
        {
            using (Harness game = PaymentTests.Lobby("player1"))
            {
                // Rows come from the server, and Values reads the cells as title and date pairs,
                // in list order.
                game.Click("btnAnnouce");
                game.UntilShown("annouceCell/title: Hướng dẫn đổi thưởng");
                Assert.Equal(new[] { "Khuyến mãi nạp thẻ", "2024-05-01", "Hướng dẫn đổi thưởng", "2024-04-28" }, PaymentTests.Values("contentAnnouce"));
                // Cell 0 is a text entry and opens PopupMessage with its detail. Cell 1 is a link
                // entry and must record its address in Application.openedURLs instead.
                game.Click("annouceCell[0]");
                game.UntilShown("PopupMessage/txtDetail: Từ 01/05 đến 07/05 nạp thẻ Viettel nhận thêm 20% iCash.");
                game.Click("annouceCell[1]");
                Assert.Equal("https://example.com/huong-dan-doi-thuong", Application.openedURLs.Last());
                game.Click("tabGiftcode");
                game.UntilShown("annouceCell/title: Giftcode tháng 5");
                game.Click("tabEvent");
                game.UntilShown("annouceCell/title: Bảo trì");
                // The new message is added under server.sync after the event tab has already been
                // shown once. Going back to tabEvent must still list only the earlier two rows,
                // because each tab loads its list once.
                lock (game.server.sync) game.server.data["systemMessages"].AsArray().Add(new JsonObject { ["type"] = 1, ["title"] = "Mới" });
                game.Click("tabAnnouce");
                game.UntilShown("annouceCell/title: Khuyến mãi nạp thẻ");
                game.Click("tabEvent");
                game.Run(0.5f);
                Assert.Equal(new[] { "Chào mừng", "2024-05-01", "Bảo trì", "2024-05-02" }, PaymentTests.Values("contentAnnouce"));
            }
        }

        [Fact]
        public void DailyLoginShowsTheStreakAndPaysTodaysRewardOnceADay()
        {
            using (Harness game = PaymentTests.Lobby("player1"))
            {
                // Waiting for days_login makes sure the promotion configuration has arrived before
                // the popup is opened.
                game.Until(() => Global._G.days_login != null, 5f, "the promotion configuration");
                game.Click("btnDailyLogin");
                // player1 is on a 3-day streak, so cell 2 (day 3) is marked as today and pays
                // 3.000. The 7-day bonus is listed separately under contentConsecutive.
                game.UntilShown("labelStatus: Bạn đã đăng nhập 3 ngày liên tiếp");
                Assert.Equal(new[] { "Ngày 3", "3.000 iCash", "Hôm nay" }, PaymentTests.Values("rewardCell[2]"));
                Assert.Equal(new[] { "Ngày 4", "5.000 iCash" }, PaymentTests.Values("rewardCell[3]"));
                Assert.Equal(new[] { "7 ngày liên tiếp", "20.000 iCash" }, PaymentTests.Values("contentConsecutive/rewardCell[0]"));
                game.Click("btnClaim");
                game.UntilShown("Tài khoản vừa nạp thành công 3.000 iCash");
                // After the claim, three day cells must read as received, counting today.
                game.Until(() => PaymentTests.Values("contentDays").Count(v => v == "Đã nhận") == 3, 5f, "today marked");
                game.Click("btnClaim");
                game.UntilShown("Hôm nay bạn đã nhận thưởng, hãy quay lại vào ngày mai");
                // 50.000 + 3.000 = 53.000. The second claim on the same day must not add anything.
                Assert.Equal(53000, PaymentTests.Gold(game, "player1"));
                // Tick(86400) moves the server on one day. The claim is then accepted again and
                // gold must reach 56000.
                game.server.Tick(86400);
                game.Click("btnClaim");
                game.Until(() => PaymentTests.Gold(game, "player1") == 56000, 5f, "the next day's reward");
            }
        }

        [Fact]
        public void WithoutThePromotionConfigurationTheLobbyAsksForARestart()
        {
            // The seed removes dailyLogin from the server data, so the configuration never
            // arrives. Opening the popup must ask for a restart and leave popup_dailylogin closed.
            using (Harness game = PaymentTests.Lobby("player1", s => s.data.Remove("dailyLogin")))
            {
                game.Run(1f);
                game.Click("btnDailyLogin");
                game.UntilShown("Vui lòng khởi động lại game để làm mới dữ liệu");
                Assert.Empty(PlayerLoop.Show("popup_dailylogin"));
            }
        }

        [Fact]
        public void CashingOutTakesTheGoldWhenTheBalanceAllowsAndTheHistoryShowsEachStatus()
        {
            using (Harness game = PaymentTests.Lobby("player1"))
            {
                game.Click("btnCashout");
                // Each cashout row reads name, price and an exchange label. Btn_2 confirms the
                // prompt a row opens, and confirming btn[1] must be refused for lack of iCash.
                game.UntilShown("cashoutCell/displayName: Thẻ Vinaphone 100.000");
                Assert.Equal(new[] { "Thẻ Viettel 20.000", "25.000 iCash", "ĐỔI" }, PaymentTests.Values("cashoutCell[0]"));
                game.Click("btn[1]");
                game.Click("Btn_2");
                game.UntilShown("Bạn không đủ iCash để đổi phần thưởng này");
                // btn[0] costs 25.000, so confirming it leaves 50.000 - 25.000 = 25.000 in both
                // the HUD and the server.
                game.Click("btn[0]");
                game.UntilShown("Bạn có muốn đổi 25.000 iCash lấy Thẻ Viettel 20.000?");
                game.Click("Btn_2");
                game.UntilShown("Yêu cầu đổi Thẻ Viettel 20.000 đã được gửi, vui lòng chờ duyệt.");
                Assert.Contains("Canvas/hudGroup/gold: 25.000", PlayerLoop.Show());
                Assert.Equal(25000, PaymentTests.Gold(game, "player1"));
                // Each history row yields four texts, and the fourth is the status, hence i % 4 ==
                // 3. Three rows with three different statuses are expected in this order.
                game.Click("toggleHistory");
                game.UntilShown("historyCell/status: Bị từ chối");
                Assert.Equal(new[] { "Chờ duyệt", "Đã nhận thưởng", "Bị từ chối" }, PaymentTests.Values("contentHistory").Where((v, i) => i % 4 == 3));
            }
        }
    }
}
