/*
 * Drives the lobby's top-up popup through a Harness and checks both the screen and the balances
 * the server stores. Lobby starts and logs in a harness. Values reads shown text under a path, and
 * Gold reads stored gold under the server's lock. The transfer tests pair the client with a Bot as
 * recipient, so the receiver's notification and balance are checked from its side.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The lobby's top-up popup: cards and their price list, dealers, transfers between players, gold to koin.
    /// </summary>
    public class PaymentTests
    {
        /// <summary>
        /// The caller owns and disposes the returned harness. Login is tried only once the client
        /// holds an API token, after waiting up to five seconds for it.
        /// </summary>
        internal static Harness Lobby(string userName, Action<GameServer.Server> seed = null)
        {
            Harness game = new Harness(seed: seed);
            game.Start();
            game.Until(() => TemplateWarpClient._wc.apiToken != null, 5f, "the API token");
            game.LogIn(userName, "123456");
            return game;
        }

        /// <summary>
        /// Keeps the text after the first ': ' of each listed line, in shown order, so 'koinCell:
        /// 106.000 iCash' gives '106.000 iCash'. A line without ': ' gets IndexOf -1 and loses only
        /// its first character.
        /// </summary>
        internal static string[] Values(string under)
        {
            return PlayerLoop.Show(under).Select(l => l.Substring(l.IndexOf(": ") + 2)).ToArray();
        }

        /// <summary>
        /// Reads the server's stored gold, not the client's, under the server.sync lock so it does
        /// not overlap server work on the accounts.
        /// </summary>
        internal static long Gold(Harness game, string userName)
        {
            lock (game.server.sync) return game.server.FindAccount(a => a.user.userName == userName).user.gold;
        }

        /// <summary>
        /// Opens the transfer tab and looks the bot's account up as the recipient.
        /// </summary>
        static void OpenTransferTo(Harness game, Bot bot)
        {
            game.Click("btnTopup");
            game.Click("toggleTransfer");
            // Waiting for the tab's notice makes sure tfID exists before typing into it; the typed
            // ID then triggers the lookup that shows a display name.
            game.UntilShown("tối thiếu 10.000 iCash với phí giao dịch 5% giá trị chuyển khoản");
            game.Type("tfID", bot.userId.ToString());
            game.UntilShown("Tên tài khoản: Quốc Bảo");
        }

        [Fact]
        public void ACardIsOnlyAcknowledgedOnTheChosenCarrierBesideThePriceList()
        {
            using (Harness game = Lobby("player1"))
            {
                game.Click("btnTopup");
                game.UntilShown("koinCell: 106.000 iCash");
                // Each card value is paired with its credit: 10.000 gives 10.000, 50.000 gives
                // 52.000 and 100.000 gives 106.000 iCash.
                Assert.Equal(new[] { "10.000 VNĐ", "10.000 iCash", "50.000 VNĐ", "52.000 iCash", "100.000 VNĐ", "106.000 iCash" }, Values("contentKoin"));
                game.Click("cardCell[2]");
                Assert.Equal(new[] { "card_normal", "card_normal", "card_select" }, Enumerable.Range(0, 3).Select(i => PlayerLoop.Find("cardCell[" + i + "]").GetComponent<Image>().sprite.name));
                Assert.Contains("Canvas/popup_topup/tabCard/cardName: Thẻ Vinaphone", PlayerLoop.Show());
                game.Type("tfCode", "123456789012");
                game.Click("btnTopup");
                game.UntilShown("Bạn cần nhập mã thẻ và số seri");
                game.Type("tfSerial", "5871234567");
                game.Click("btnTopup");
                game.UntilShown("Đang tiến hành giao dịch, vui lòng chờ trong giây lát");
                // A second later the stored gold is still 50000, the balance the transfer tests
                // also start from, so a card is only acknowledged, not credited.
                game.Run(1f);
                Assert.Equal(50000, Gold(game, "player1"));
                Assert.Contains("Canvas/hudGroup/gold: 50.000", PlayerLoop.Show());
            }
        }

        [Fact]
        public void ADealersTransferButtonLooksUpTheRecipientOnTheTransferTab()
        {
            using (Harness game = Lobby("player1"))
            {
                game.Click("btnTopup");
                game.Click("toggleDealer");
                game.UntilShown("dealerCell/name: Đại lý Sài Gòn");
                Assert.Equal(new[] { "1", "Đại lý Hà Nội", "0912345678", "12 Lý Thái Tổ, Hà Nội", "CHUYỂN", "FACEBOOK" }, Values("dealerCell[0]"));
                // The dealer row's transfer button switches to the transfer tab with its toggle on
                // and fills tfID with the dealer's account ID, which the lookup resolves.
                game.Click("btnTransferTo[0]");
                game.UntilShown("labelDisplayName: Tên tài khoản: Quốc Bảo");
                Assert.Contains("Canvas/popup_topup/tabTransfer/tfID: [100002]", PlayerLoop.Show());
                Assert.Contains("Canvas/popup_topup/tabBar/toggleTransfer: (on)", PlayerLoop.Show());
            }
        }

        [Fact]
        public void ATransferShowsTheFeeAndTheNewBalanceAndTheReceiverIsTold()
        {
            using (Harness game = Lobby("player1"))
            using (Bot bot = Bot.LoggedIn(game.server, "player2"))
            {
                OpenTransferTo(game, bot);
                game.Type("tfValue", "20000");
                // The 5% fee is taken from the amount sent: 20000 previews 20000 - 1000 = 19000
                // received, while the sender pays all 20000, leaving 30000.
                Assert.Contains("Canvas/popup_topup/tabTransfer/labelConvertGold: Nhận 19.000 iCash", PlayerLoop.Show());
                game.Click("btnTransfer");
                game.UntilShown("Bạn có muốn chuyển 19.000 iCash cho tài khoản có ID là 100002 với giá 20.000 iCash?");
                game.Click("Btn_2");
                game.UntilShown("Chuyển iCash thành công. Bạn hiện có 30.000 iCash");
                Assert.Contains("Canvas/hudGroup/gold: 30.000", PlayerLoop.Show());
                // The receiver is told through an UPDATE_MONEY notification typed TRANSFER_GOLD
                // whose change is the 19000 after fee; its stored gold goes from 50000 to 69000.
                Bot.Frame told = bot.Wait(f => f.notify && f.code == (int)WarpNotifyTypeCode.UPDATE_MONEY);
                Assert.Equal((int)UpdateMoneyTypeCode.TRANSFER_GOLD, (int)told.data["type"]);
                Assert.Equal(19000, (long)told.data["change"]);
                Assert.Equal(69000, Gold(game, "player2"));
            }
        }

        [Fact]
        public void TransfersBelowTheMinimumToNoOneOrBeyondTheBalanceAreRefused()
        {
            using (Harness game = Lobby("player1"))
            using (Bot bot = Bot.LoggedIn(game.server, "player2"))
            {
                OpenTransferTo(game, bot);
                game.Type("tfValue", "5000");
                game.Click("btnTransfer");
                game.Click("Btn_2");
                game.UntilShown("Số iCash giao dịch nhỏ hơn quy định.");
                game.Type("tfValue", "40000");
                // Cutting player1's stored gold to 30000 without the client knowing makes the
                // 40000 transfer exceed the balance, which the server refuses.
                lock (game.server.sync) game.server.FindAccount(a => a.user.userName == "player1").user.gold = 30000;
                game.Click("btnTransfer");
                game.Click("Btn_2");
                game.UntilShown("Giao dịch iCash thất bại. Vui lòng thử lại.");
                game.Type("tfID", "999");
                game.UntilShown("labelDisplayName: Tài khoản không tồn tại");
                game.Click("btnTransfer");
                Assert.DoesNotContain(PlayerLoop.Show(), l => l.Contains("Bạn có muốn chuyển"));
                // Sent straight from the bot, past the client's check, a transfer to unknown ID
                // 999 still returns result 19 and neither stored balance moves.
                Assert.Equal(19, bot.Request((int)WarpRequestTypeCode.TRANSFER_GOLD, new { amount = 20000, userId = 999 }).result);
                Assert.Equal(50000, Gold(game, "player2"));
                Assert.Equal(30000, Gold(game, "player1"));
            }
        }

        [Fact]
        public void GoldTurnsIntoKoinAtTheConfiguredRateAboveTheMinimum()
        {
            using (Harness game = Lobby("player1"))
            {
                game.Click("btnTopup");
                game.Click("toggleExchange");
                game.UntilShown("(Tỷ lệ: 1iCash = 100Xu)");
                game.Type("tfValueExchange", "500");
                Assert.Contains("Canvas/popup_topup/tabExchange/labelChip: 50.000", PlayerLoop.Show());
                game.Click("btnExchange");
                game.UntilShown("Bạn cần đổi tối thiểu 1.000 iCash");
                game.Type("tfValueExchange", "2000");
                game.Click("btnExchange");
                game.UntilShown("Bạn có muốn đổi 200.000 Xu bằng 2.000 iCash?");
                game.Click("Btn_2");
                // At 100 Xu per iCash, 2000 iCash buys 200.000 Xu: stored gold goes 50000 - 2000 =
                // 48000 and the HUD koin 200000 + 200000 = 400000.
                game.UntilShown("Đổi Xu thành công. Bạn hiện có 48.000 iCash và 400.000 Xu");
                Assert.Contains("Canvas/hudGroup/koin: 400.000", PlayerLoop.Show());
                Assert.Equal(48000, Gold(game, "player1"));
            }
        }

        [Fact]
        public void LockedDealersShowTheNoticeAndOutsideVietnamOnlyTheLastTabOpens()
        {
            // The seed edits server data before the harness starts, so the dealer list is locked
            // from the first request.
            using (Harness game = Lobby("player1", s => s.data["payment"]["dealers"]["locked"] = true))
            {
                game.Click("btnTopup");
                game.Click("toggleDealer");
                game.UntilShown("alertDealer: Chức năng đang tạm khóa");
                Assert.Empty(PlayerLoop.Show("dealerGroup"));
                game.Click("btnClose");
                // With location "US", reopening the popup shows a single tab, the store, already
                // on, and no card tab.
                Global._G.location = "US";
                game.Click("btnTopup");
                Assert.Equal(new[] { "(on)", "CỬA HÀNG" }, Values("popup_topup/tabBar"));
                Assert.Empty(PlayerLoop.Show("tabCard"));
            }
        }
    }
}
