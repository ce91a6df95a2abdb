/*
 * Each test logs in a Bot as player2 on the same server and makes it player1's friend before the
 * client starts, so the friends popup and the inbox open with content. The client then logs in as
 * player1, and its screens are checked against server state read directly or through the bot's
 * requests. Direct edits of server collections happen under server.sync. Player1 and BeFriends are
 * the shared setup steps, and the four tests cover the friend list with deletion, sending a
 * message, the inbox with its gifts, and the list size after the inbox empties.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The lobby's friends popup, sending a message to a friend, and the inbox with its gifts.
    /// </summary>
    public class MessageTests
    {
        /// <summary>
        /// Looks player1's id up on the server on each call, by user name.
        /// </summary>
        static int Player1(Harness game) { return game.server.FindAccount(a => a.user.userName == "player1").user.id; }

        static void BeFriends(Bot bot, Harness game)
        {
            // The bot asks for player1 as a friend, and the server must answer with result 0.
            Assert.Equal(0, bot.Request((int)WarpRequestTypeCode.ADD_FRIENDS, new { friendId = Player1(game) }).result);
        }

        [Fact]
        public void FriendsAreListedByNameWithTheirStateAndDetailsAndDeletingOneReloadsTheList()
        {
            using (Harness game = new Harness())
            using (Bot bot = Bot.LoggedIn(game.server, "player2"))
            {
                BeFriends(bot, game);
                // The third account never logs in, so it is listed offline. The friendship is
                // added to both accounts' lists.
                lock (game.server.sync)
                {
                    GameServer.Account other = game.server.NewAccount("player3", "123456");
                    other.user.displayName = "Anh Tú";
                    game.server.FriendsOf(other.user.id).Add(Player1(game));
                    game.server.FriendsOf(Player1(game)).Add(other.user.id);
                }
                game.Start();
                game.LogIn("player1", "123456");
                game.Click("btnFriend");
                // Waits until the selected friend shows the offline status (Rời mạng).
                game.UntilShown("infoGroup/status: Rời mạng");
                // Drops avatar lines and keeps the text after ": ". The expected pairs list the
                // offline third account before player2, in display-name order, each followed by
                // its status.
                Assert.Equal(new[] { "Anh Tú", "Rời mạng", "Quốc Bảo", "Trên mạng" },
                    PlayerLoop.Show("scrollViewFriend").Where(l => !l.Contains("avatar")).Select(l => l.Split(": ")[1]));
                // With the list loaded, the first friend's details are shown without a click.
                Assert.Contains("Canvas/popup_friend/window/infoGroup/displayName: Anh Tú", PlayerLoop.Show());
                // friendCell[1] is the second cell, player2, who is online with 200.000 chips.
                game.Click("scrollViewFriend/friendCell[1]");
                Assert.Contains("Canvas/popup_friend/window/infoGroup/status: Trên mạng", PlayerLoop.Show());
                Assert.Contains("Canvas/popup_friend/window/infoGroup/assertChip: 200.000", PlayerLoop.Show());
                game.Click("btnDeleteFriend");
                game.UntilShown("Xác nhận muốn xóa Quốc Bảo khỏi danh sách bạn bè?");
                // Btn_2 confirms the deletion popup.
                game.Click("Btn_2");
                game.UntilShown("Đã xóa bạn thành công");
                // The list reloads after the deletion and must end with a single friend.
                game.Until(() => PlayerLoop.Show("scrollViewFriend").Count(l => l.Contains("displayName")) == 1, 5f, "the reloaded list");
                // The deletion also empties the bot's own friend list on the server.
                Assert.Empty(game.server.FriendsOf(bot.userId));
                // Deleting the last friend shows the empty alert and clears the details group.
                game.Click("btnDeleteFriend");
                game.Click("Btn_2");
                game.UntilShown("popup_friend/window/alert: Chưa có bạn bè");
                Assert.Empty(PlayerLoop.Show("infoGroup"));
            }
        }

        /// <summary>
        /// A title without content is refused. Once content is added, the bot's inbox, read as page
        /// 0 with status -1, must hold the message with player1's display name as sender.
        /// </summary>
        [Fact]
        public void AMessageNeedsTitleAndContentAndArrivesInTheFriendsInbox()
        {
            using (Harness game = new Harness())
            using (Bot bot = Bot.LoggedIn(game.server, "player2"))
            {
                BeFriends(bot, game);
                game.Start();
                game.LogIn("player1", "123456");
                game.Click("btnFriend");
                game.UntilShown("infoGroup/displayName: Quốc Bảo");
                game.Click("btnSendMess");
                game.Type("sendMess/window/title", "Chào bạn");
                game.Click("btnSend");
                game.UntilShown("Tiêu đề và nội dung không được trống");
                game.Type("sendMess/window/content", "Tối nay chơi Tiến lên không?");
                game.Click("btnSend");
                game.UntilShown("Gửi tin nhắn thành công");
                Bot.Frame inbox = bot.Request((int)WarpRequestTypeCode.GET_MESSAGES, new { status = -1, page = 0 });
                Assert.Equal("Minh Anh: Chào bạn / Tối nay chơi Tiến lên không?", (string)inbox.data["messages"][0]["senderName"] + ": " + (string)inbox.data["messages"][0]["title"] + " / " + (string)inbox.data["messages"][0]["content"]);
            }
        }

        /// <summary>
        /// The bot's message is sent before login, so the unread badge starts at 3 together with
        /// the seeded messages. Reading the bot's message brings the badge to 2. Koin goes 200.000
        /// to 210.000 from the newcomer gift and to 215.000 from receive-all, so the other gifts
        /// add 5.000 in total. A second receive-all is refused, which shows each gift pays once.
        /// </summary>
        [Fact]
        public void TheInboxReadsRepliesDeletesAndPaysGiftsOnceEach()
        {
            using (Harness game = new Harness())
            using (Bot bot = Bot.LoggedIn(game.server, "player2"))
            {
                BeFriends(bot, game);
                bot.Request((int)WarpRequestTypeCode.SEND_MESSAGE, new { userId = Player1(game), title = "Hẹn", message = "8 giờ vào bàn" });
                game.Start();
                game.LogIn("player1", "123456");
                game.UntilShown("messageCount/count: 3");
                game.Click("btnMessage");
                // The bot's message is the first cell. Clicking it opens the reader with its title
                // and body.
                game.UntilShown("topText: Người gửi : Quốc Bảo - (Hẹn)");
                Assert.Contains("Canvas/popup_message/window/content/messageCell/topText: Quà tân thủ - Chào mừng bạn đến với game, tặng bạn 10.000 Xu", PlayerLoop.Show());
                game.Click("content/messageCell[0]");
                // The expected line has a backslash followed by n between title and content, as
                // the shown text carries it.
                game.UntilShown("contentReadmess: Tiêu đề: Hẹn\\nNội dung: 8 giờ vào bàn");
                game.UntilShown("messageCount/count: 2");
                game.Click("btnReply");
                game.Type("sendMess/window/title", "Ok");
                game.Type("sendMess/window/content", "Hẹn gặp");
                game.Click("btnSend");
                game.UntilShown("Gửi tin nhắn thành công");
                // The reply reaches the bot's inbox, titled Ok.
                Assert.Equal("Ok", game.server.InboxOf(bot.userId)[0].title);
                game.Click("btnDelete");
                game.Click("Btn_2");
                game.UntilShown("Đã xóa tin nhắn thành công");
                game.Click("readMess/btnClose");
                // After the reader is closed, the list must no longer show the bot's message.
                game.Until(() => !PlayerLoop.Show("content").Any(l => l.Contains("Quốc Bảo")), 5f, "the message gone");
                // Clicking this cell claims the 10.000 Xu newcomer gift.
                game.Click("content/messageCell[1]");
                game.UntilShown("Nhận thưởng thành công. Phần thưởng là 10.000 Xu");
                game.UntilShown("hudGroup/koin: 210.000");
                game.Click("btnReceiveAll");
                game.UntilShown("Nhận toàn bộ phần thưởng thành công.");
                game.UntilShown("hudGroup/koin: 215.000");
                // With every message read and every gift claimed, the unread badge disappears.
                Assert.DoesNotContain(PlayerLoop.Show(), l => l.Contains("messageCount"));
                game.Click("btnReceiveAll");
                game.UntilShown("Bạn đã nhận thưởng");
                // Deleting all messages leaves the empty alert, whose object is named alrert.
                game.Click("btnDeleteAll");
                game.Click("Btn_2");
                game.UntilShown("alrert: Chưa có tin nhắn");
            }
        }

        /// <summary>
        /// The inbox is emptied before the bot sends one message, so the content height read after
        /// it is shown is the height for one cell.
        /// </summary>
        [Fact]
        public void AMessageArrivingAfterTheInboxEmptiedIsListedAtACellsHeight()
        {
            using (Harness game = new Harness())
            using (Bot bot = Bot.LoggedIn(game.server, "player2"))
            {
                BeFriends(bot, game);
                lock (game.server.sync) game.server.InboxOf(Player1(game)).Clear();
                bot.Request((int)WarpRequestTypeCode.SEND_MESSAGE, new { userId = Player1(game), title = "Hẹn", message = "8 giờ vào bàn" });
                game.Start();
                game.LogIn("player1", "123456");
                game.Click("btnMessage");
                game.UntilShown("topText: Người gửi : Quốc Bảo - (Hẹn)");
                // The list's RectTransform size is read once and compared at the end.
                RectTransform content = (RectTransform)PlayerLoop.Find("popup_message/window/content").transform;
                float cellHeight = content.sizeDelta.y;
                game.Click("content/messageCell[0]");
                game.UntilShown("contentReadmess: Tiêu đề: Hẹn");
                game.Click("btnDelete");
                game.Click("Btn_2");
                game.UntilShown("alrert: Chưa có tin nhắn");
                // The second message arrives after the inbox showed the empty alert. After a
                // further delete and confirm, the list shows it, and its content height must equal
                // the one-cell height.
                bot.Request((int)WarpRequestTypeCode.SEND_MESSAGE, new { userId = Player1(game), title = "Mai", message = "9 giờ" });
                game.Click("btnDelete");
                game.Click("Btn_2");
                game.UntilShown("topText: Người gửi : Quốc Bảo - (Mai)");
                Assert.Equal(cellHeight, content.sizeDelta.y);
            }
        }
    }
}
