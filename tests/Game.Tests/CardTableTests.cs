/*
 * Shared helpers for the card-table tests, together with the Tien Len and Sam tests themselves.
 * Sit drives the real client UI from login to a seat, Join and Ready act for bots over the wire,
 * and Stack rigs the server's next deal so every hand is known. Deal chains these into a started
 * match and waits for player1's play button. Tests drive player1 through Harness clicks and
 * typing, read the screen as "path: value" lines from PlayerLoop.Show, and check the server side
 * through bot frames and Gold.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The card table (Game_TLMNDL_V2) for Tien Len and Sam: player1 plays in the game, the others are bots.
    /// </summary>
    public class CardTableTests
    {
        /// <summary>
        /// Lobby ids that bots send in JOIN_LOBBY.
        /// </summary>
        const int TLMNDL = 7, SAM = 16;

        /// <summary>
        /// Keeps the text after the first ": " of each shown line under the path: "Canvas/hand/4_1:
        /// &lt;4_1&gt;" gives "&lt;4_1&gt;".
        /// </summary>
        internal static string[] Values(string under)
        {
            return PlayerLoop.Show(under).Select(l => l.Substring(l.IndexOf(": ") + 2)).ToArray();
        }

        /// <summary>
        /// Logs player1 in and sits them at the 100 iCash table of the lobby (lobbyCell 0 is TLMNDL, 2 SAM).
        /// </summary>
        internal static void Sit(Harness game, int lobbyCell = 0, System.Action joining = null)
        {
            game.Start();
            game.LogIn("player1", "123456");
            game.UntilShown("<icon_game_3>");
            game.Click("gameCell[1]");
            game.UntilShown("<icon_lobby_7>");
            game.Click("lobbyCell[" + lobbyCell + "]");
            game.UntilShown("betCell/bet: 100");
            bool roomInfo = false;
            // Subscribed before the click so the room info cannot arrive unseen; this flag, not a
            // screen line, marks the finished join.
            TemplateWarpClient._wc.OnGetRoomInfo += (type, result, payload) => roomInfo = true;
            game.Click("betCell[0]");
            // Runs between the click and the wait, so a bot can join the same room while player1's
            // own join is still under way.
            if (joining != null) joining();
            game.Until(() => roomInfo, 10f, "the room's info");
            game.UntilShown("Canvas/roomName: ");
        }

        internal static Bot Join(GameServer.Server server, string userName, int lobbyId = TLMNDL)
        {
            Bot bot = Bot.LoggedIn(server, userName);
            bot.Request((int)WarpRequestTypeCode.JOIN_LOBBY, new { lobbyId = lobbyId });
            // A result of 0 means the bot got a seat at the 100 table; anything else fails the
            // test at once.
            Assert.Equal(0, bot.Request((int)WarpRequestTypeCode.JOIN_ROOM, new { bet = 100, type = 1 }).result);
            return bot;
        }

        /// <summary>
        /// Passed as the Harness seed, so the account exists before the client starts.
        /// </summary>
        static void SeedPlayer3(GameServer.Server s)
        {
            s.NewAccount("player3", "123456").user.displayName = "Thanh Hà";
        }

        /// <summary>
        /// The next deal starts with these cards ("card_face"), then the rest suit by suit; 13 (Sam 10) a
        /// player in seat order.
        /// </summary>
        internal static void Stack(GameServer.Server server, string top)
        {
            // "4_1" parses to card 4, face 1.
            List<CardData> cards = top.Split(' ').Select(c => new CardData(int.Parse(c.Split('_')[0]), int.Parse(c.Split('_')[1]))).ToList();
            // Needs the server's only room to exist, so it runs after someone has joined. The
            // stacked cards come first, then every other NewDeck card ordered by face and then by
            // card; for "3_1 4_1" the first seat gets 3_1 4_1 1_1 2_1 5_1 up to 13_1.
            lock (server.sync)
                ((GameServer.CardRoom)server.rooms.Single()).stacked = cards.Concat(GameServer.CardRoom.NewDeck()
                    .Where(c => !cards.Any(x => GameServer.CardRoom.Same(x, c))).OrderBy(c => c.face).ThenBy(c => c.card)).ToList();
        }

        internal static JsonObject Cards(params string[] cards)
        {
            return new JsonObject { ["cards"] = new JsonArray(cards.Select(c => (JsonNode)new JsonObject { ["card"] = int.Parse(c.Split('_')[0]), ["face"] = int.Parse(c.Split('_')[1]) }).ToArray()) };
        }

        static void Play(Bot bot, params string[] cards)
        {
            bot.InRoom((int)GameRequestTypesCode_TLMNDL.SUBMIT_TURN, Cards(cards));
        }

        /// <summary>
        /// The bot's notifications of that code once there are at least n of them.
        /// </summary>
        internal static List<Bot.Frame> Count(Bot bot, WarpNotifyTypeCode code, int n)
        {
            // Gives up after about three seconds and returns what it has, which may be fewer than
            // n.
            for (int i = 0; i < 300 && bot.Notifications((int)code).Count < n; i++) System.Threading.Thread.Sleep(10);
            return bot.Notifications((int)code);
        }

        internal static void Ready(Harness game, Bot bot, string seat = "playerRight")
        {
            bot.InRoom((int)WarpRequestTypeCode.SET_READY);
            game.UntilShown("Canvas/" + seat + "/player/status: Sẵn sàng");
        }

        /// <summary>
        /// player1 at the table with player2 (a bot) ready, and the match player1 (the owner) started.
        /// </summary>
        static Bot Deal(Harness game, string stack = null, int lobbyCell = 0, int lobbyId = TLMNDL)
        {
            Sit(game, lobbyCell);
            Bot other = Join(game.server, "player2", lobbyId);
            Ready(game, other);
            if (stack != null) Stack(game.server, stack);
            game.Click("start_btn");
            // The play button appears only for the player whose turn it is, so this also waits for
            // player1 to have the first turn.
            game.UntilShown("Canvas/buttons/submit_btn/label: ĐÁNH");
            return other;
        }

        static void PlayAll(Harness game, string keep = null)
        {
            // Taps every held card except keep, then submits them all as one play.
            foreach (string card in GameUIController.Instance.gameManager.cardsOnHand.Keys.Where(c => c != keep).ToList()) game.Click(card);
            game.Click("submit_btn");
        }

        internal static long Gold(Harness game, string userName)
        {
            lock (game.server.sync) return game.server.FindAccount(a => a.user.userName == userName).user.gold;
        }

        static _PlayerScript Seat(string seat)
        {
            return PlayerLoop.Find(seat + "/player").GetComponent<_PlayerScript>();
        }

        [Fact]
        public void PlayersSitRelativeToTheLocalOneTheOwnerIsMarkedAndOthersComeAndGo()
        {
            // player3 is seeded before start, and player2 joins before player1 and so owns the
            // room.
            using (Harness game = new Harness(seed: SeedPlayer3))
            using (Bot owner = Join(game.server, "player2"))
            {
                Sit(game);
                game.UntilShown("Sẵn sàng đi bạn ơi!");
                using (Bot third = Join(game.server, "player3"))
                {
                    game.UntilShown("Canvas/playerRight/player/name: Thanh Hà");
                    Assert.Contains("Canvas/roomName: TIẾN LÊN - 100 ICASH", PlayerLoop.Show());
                    // Seats are relative to player1: with three players player2 sits at playerLeft
                    // and player3 at playerRight, and playerTop stays empty.
                    Assert.Equal(new[] { "<avatar_1>", "Chủ phòng", "Quốc Bảo", "50.000" }, Values("Canvas/playerLeft").Take(4));
                    Assert.Equal(new[] { "<avatar_1>", "Minh Anh", "50.000" }, Values("Canvas/playerMe").Take(3));
                    Assert.Empty(PlayerLoop.Show("Canvas/playerTop"));
                    // A player who does not own the room is offered only the ready button.
                    Assert.Equal(new[] { "SẴN SÀNG" }, Values("Canvas/buttons"));
                    third.Request((int)WarpRequestTypeCode.LEAVE_ROOM, new { z = "" });
                    game.Until(() => !PlayerLoop.Show("Canvas/playerRight").Any(), 5f, "the third player to leave");
                }
                // When the owner leaves, ownership passes to player1, who then gets the start
                // button instead.
                owner.Request((int)WarpRequestTypeCode.LEAVE_ROOM, new { z = "" });
                game.UntilShown("Canvas/playerMe/player/owner/label: Chủ phòng");
                Assert.Empty(PlayerLoop.Show("Canvas/playerLeft"));
                Assert.Equal(new[] { "BẮT ĐẦU" }, Values("Canvas/buttons"));
            }
        }

        [Fact]
        public void TwoPlayersJoiningTheTableWithinAFrameSeeEachOtherAndOneOwner()
        {
            using (Harness game = new Harness())
            using (Bot other = Bot.LoggedIn(game.server, "player2"))
            {
                other.Request((int)WarpRequestTypeCode.JOIN_LOBBY, new { lobbyId = TLMNDL });
                // The bot's join goes out after player1 clicks the bet cell but before the room
                // info arrives, so both join almost together.
                Sit(game, 0, () => Assert.Equal(0, other.Request((int)WarpRequestTypeCode.JOIN_ROOM, new { bet = 100, type = 1 }).result));
                game.UntilShown("player/name: Quốc Bảo");
                // A second of game time lets the room settle before the server is asked who owns
                // it.
                game.Run(1f);
                JsonArray users = other.Request((int)WarpRequestTypeCode.GET_ROOM_INFO, new { roomId = 0 }).data["users"].AsArray();
                Assert.Equal(2, users.Count);
                // Either player may end up owner; the server and player1's screen only have to
                // agree on which.
                bool mine = (int)users.Single(u => (bool)u["owner"])["id"] == Global._G.user.id;
                Assert.Equal(mine, PlayerLoop.Show().Single(l => l.EndsWith("owner/label: Chủ phòng")).StartsWith("Canvas/playerMe/"));
            }
        }

        [Fact]
        public void ReadyAndUnreadyShowOnTheSeatsAndTheOwnersStartDealsThirteenFaceUp()
        {
            using (Harness game = new Harness())
            using (Bot owner = Join(game.server, "player2"))
            {
                Sit(game);
                int me = Global._G.user.id;
                game.Click("ready_btn");
                game.UntilShown("Canvas/playerMe/player/status: Sẵn sàng");
                // The owner bot is told of player1's ready, by player1's id.
                owner.Wait(f => f.notify && f.code == (int)WarpNotifyTypeCode.SET_READY && (int)f.data["userId"] == me);
                Assert.Equal(new[] { "HỦY SẴN SÀNG" }, Values("Canvas/buttons"));
                game.Click("unready_btn");
                game.Until(() => !PlayerLoop.Show().Contains("Canvas/playerMe/player/status: Sẵn sàng"), 5f, "unready");
                owner.Wait(f => f.notify && f.code == (int)WarpNotifyTypeCode.SET_UNREADY && (int)f.data["userId"] == me);
                game.Click("ready_btn");
                game.UntilShown("HỦY SẴN SÀNG");
                // The bot owns the room here, so it starts the match with an in-room START_MATCH.
                owner.InRoom((int)WarpRequestTypeCode.START_MATCH);
                // With the bot as owner and joined first, it sits at playerLeft and its 13 cards
                // show only as a count.
                game.UntilShown("Canvas/playerLeft/cards/count: 13");
                string[] hand = PlayerLoop.Show("Canvas/hand").ToArray();
                Assert.Equal(13, hand.Length);
                // Each hand line names a card and shows that same card face up, as in
                // "Canvas/hand/4_1: <4_1>".
                Assert.All(hand, l => Assert.Matches(@"^Canvas/hand/(\d+_\d): <\1>$", l));
                JsonArray botHand = owner.Wait(f => f.notify && f.code == (int)WarpNotifyTypeCode.START_MATCH).data["cards"].AsArray();
                Assert.Equal(13, botHand.Count);
                // The bot's 13 dealt cards and player1's share none.
                Assert.DoesNotContain(botHand, c => GameUIController.Instance.gameManager.cardsOnHand.ContainsKey((int)c["card"] + "_" + (int)c["face"]));
                // Ready statuses are cleared once the match starts.
                Assert.Empty(PlayerLoop.Show("Canvas/playerMe/player/status"));
            }
        }

        [Fact]
        public void StartIsRefusedWithTooFewPlayersOrPlayersNotReady()
        {
            using (Harness game = new Harness())
            {
                Sit(game);
                // Alone, start is refused for too few players; once player2 is seated but not
                // ready, it is refused because a player is not ready, and no cards are dealt.
                game.Click("start_btn");
                game.UntilShown("Chưa đủ người chơi");
                using (Bot other = Join(game.server, "player2"))
                {
                    game.UntilShown("Canvas/playerRight/player/name: Quốc Bảo");
                    game.Click("start_btn");
                    game.UntilShown("Người chơi chưa sẵn sàng");
                    Assert.Empty(PlayerLoop.Show("Canvas/hand"));
                }
            }
        }

        [Fact]
        public void TheTurnPlaysTheTappedCardsPassesAndARoundEveryoneElsePassedStartsFresh()
        {
            using (Harness game = new Harness())
            {
                // player1 gets the 13 cards before 3_2. player2 gets 3_2 and then the rest by face
                // and card, 1_1 2_1 10_1 11_1 12_1 13_1 1_2 2_2 10_2 and so on, so it holds the
                // pair 10_1 10_2 that it plays below.
                using (Bot other = Deal(game, "3_1 4_1 4_2 5_1 5_2 6_1 6_2 7_1 7_2 8_1 8_2 9_1 9_2 3_2"))
                {
                    Assert.True(Seat("playerMe").isTurn && Seat("playerMe").coolDownImg.fillAmount > 0);
                    Assert.False(Seat("playerRight").isTurn);
                    Assert.Equal(new[] { "ĐÁNH" }, Values("Canvas/buttons"));
                    game.Click("submit_btn");
                    // Submitting with nothing picked only shows a message.
                    game.UntilShown("Hãy chọn bài đánh");
                    game.Click("4_1");
                    game.Click("4_2");
                    game.Click("5_1");
                    // A second tap on 5_1 unpicks it, which leaves the pair 4_1 4_2.
                    game.Click("5_1");
                    Assert.Equal(new[] { "4_1", "4_2" }, GameUIController.Instance.gameManager.GetSubmitCards().Select(c => c.ToString()));
                    game.Click("submit_btn");
                    game.UntilShown("Canvas/board/4_1: <4_1>");
                    Assert.Equal(new[] { "<4_1>", "<4_2>" }, Values("Canvas/board"));
                    Assert.Equal(11, Values("Canvas/hand").Length);
                    // The bot's notification gives player1's remaining count: 13 - 2 = 11.
                    Assert.Equal(11, (int)other.Wait(f => f.notify && f.code == (int)WarpNotifyTypeCode.SUBMIT_TURN).data["remainCardCount"]);
                    game.Until(() => Seat("playerRight").isTurn, 5f, "the other player's turn");
                    Assert.False(Seat("playerMe").isTurn);
                    // Buttons are hidden while it is not player1's turn.
                    Assert.Empty(PlayerLoop.Show("Canvas/buttons"));
                    Play(other, "10_1", "10_2");
                    game.UntilShown("Canvas/board/10_2: <10_2>");
                    Assert.Contains("Canvas/playerRight/cards/count: 11", PlayerLoop.Show());
                    // When facing a play, player1 may also pass.
                    Assert.Equal(new[] { "ĐÁNH", "BỎ LƯỢT" }, Values("Canvas/buttons"));
                    game.Click("pass_btn");
                    game.UntilShown("Canvas/playerMe/player/toast/text: Bỏ lượt");
                    // With two players, player1's pass means everyone else has passed, so player2
                    // leads again on a cleared board.
                    game.Until(() => Seat("playerRight").isTurn && !PlayerLoop.Show("Canvas/board").Any(), 5f, "the fresh round");
                }
            }
        }

        [Fact]
        public void SamsBaoAndHuyBaoBeforeTheFirstPlayShowOnTheSeatsAndAWonBaoTakesTwentyBets()
        {
            using (Harness game = new Harness())
            {
                // Sam deals 10 cards a player, so player1 gets 3_1 to 12_1; lobbyCell 2 matches
                // the lobby id SAM.
                using (Bot other = Deal(game, "3_1 4_1 5_1 6_1 7_1 8_1 9_1 10_1 11_1 12_1", 2, SAM))
                {
                    game.UntilShown("Canvas/playerRight/cards/count: 10");
                    Assert.Equal(10, Values("Canvas/hand").Length);
                    // Before the first play player1 may play, báo, or hủy báo.
                    Assert.Equal(new[] { "ĐÁNH", "BÁO SÂM", "HỦY BÁO" }, Values("Canvas/buttons"));
                    other.InRoom((int)GameRequestTypesCode_SAM.REQUEST_TURN);
                    game.UntilShown("Canvas/playerRight/player/status: Báo sâm");
                    // While the bot's báo stands, player1 has no buttons.
                    Assert.Empty(PlayerLoop.Show("Canvas/buttons"));
                    other.InRoom((int)GameRequestTypesCode_SAM.CANCEL_TURN);
                    game.UntilShown("Canvas/playerRight/player/toast/text: Hủy báo");
                    Assert.Empty(PlayerLoop.Show("Canvas/playerRight/player/status"));
                    // After the bot's hủy báo, player1 may still báo or hủy báo but cannot play
                    // yet.
                    Assert.Equal(new[] { "BÁO SÂM", "HỦY BÁO" }, Values("Canvas/buttons"));
                    game.Click("baosam_btn");
                    game.UntilShown("Canvas/playerMe/player/status: Báo sâm");
                    // The filter skips REQUEST_TURN notifications without a userId and those for
                    // the bot itself, so the one found must carry player1's id.
                    Assert.Equal(Global._G.user.id, (int)other.Wait(f => f.notify && f.code == (int)WarpNotifyTypeCode.REQUEST_TURN && f.data["userId"] != null && (int)f.data["userId"] != other.userId).data["userId"]);
                    game.UntilShown("Canvas/buttons/submit_btn/label: ĐÁNH");
                    Assert.Equal(new[] { "ĐÁNH", "HỦY BÁO" }, Values("Canvas/buttons"));
                    // All ten cards go out as one play and end the hand.
                    PlayAll(game);
                    game.UntilShown("Canvas/playerMe/player/status: Thắng");
                    // A won báo takes twenty bets: 20 × 100 = 2.000 from player2, which leaves
                    // player1 at 52.000 and player2 at 48000.
                    Assert.Contains("Canvas/playerRight/player/chipChange: -2.000", PlayerLoop.Show());
                    game.UntilShown("Canvas/playerMe/player/money: 52.000");
                    Assert.Equal(48000, Gold(game, "player2"));
                }
            }
        }

        [Fact]
        public void TheFirstOutWinsTheCardsLeftAndChipsShowBalancesAreSettledAndAWhiteWinEndsAtOnce()
        {
            using (Harness game = new Harness())
            {
                // player1 holds 3_1 through 13_1, 1_1 and 3_2, and player2 gets the next 13 cards
                // of the deck.
                using (Bot other = Deal(game, "3_1 4_1 5_1 6_1 7_1 8_1 9_1 10_1 11_1 12_1 13_1 1_1 3_2"))
                {
                    // Plays every card except 3_2 at once, leaving one card in hand.
                    PlayAll(game, "3_2");
                    game.Until(() => Seat("playerRight").isTurn, 5f, "the other player's turn");
                    other.InRoom((int)GameRequestTypesCode_TLMNDL.PASS_TURN);
                    game.Until(() => Seat("playerMe").isTurn, 5f, "the fresh round");
                    // player1 leads the fresh round with 3_2 and is out first.
                    PlayAll(game);
                    game.UntilShown("Canvas/playerMe/player/status: Thắng");
                    // The win is paid at one bet of 100 for each card player2 still holds: 13 ×
                    // 100 = 1.300, so the balances become 51.300 and 48.700.
                    Assert.Contains("Canvas/playerMe/player/chipChange: +1.300", PlayerLoop.Show());
                    Assert.Contains("Canvas/playerRight/player/status: Thua", PlayerLoop.Show());
                    Assert.Contains("Canvas/playerRight/player/chipChange: -1.300", PlayerLoop.Show());
                    // player2's 13 remaining cards are shown face up on its seat.
                    Assert.Equal(13, PlayerLoop.Show("Canvas/playerRight").Count(l => System.Text.RegularExpressions.Regex.IsMatch(l, @"^Canvas/playerRight/\d+_\d: <")));
                    game.UntilShown("Canvas/playerMe/player/money: 51.300");
                    Assert.Contains("Canvas/playerRight/player/money: 48.700", PlayerLoop.Show());
                    // player1's client gold, the screen and both server accounts agree.
                    Assert.Equal(51300, Global._G.user.gold);
                    Assert.Equal(48700, Gold(game, "player2"));
                    Assert.Equal(new[] { "BẮT ĐẦU" }, Values("Canvas/buttons"));
                    Ready(game, other);
                    // Second match: player1 gets all four 3s, 4s and 5s plus 6_1, and player2 gets
                    // all four 2s first; the server declares player2's tới trắng without any play.
                    Stack(game.server, "3_1 3_2 3_3 3_4 4_1 4_2 4_3 4_4 5_1 5_2 5_3 5_4 6_1 2_1 2_2 2_3 2_4");
                    game.Click("start_btn");
                    game.UntilShown("Canvas/playerRight/player/toast/text: Tới trắng");
                    game.UntilShown("Canvas/playerMe/player/status: Thua");
                    // The match is already over: the start button is back and the board is empty.
                    Assert.Equal(new[] { "BẮT ĐẦU" }, Values("Canvas/buttons"));
                    Assert.Empty(PlayerLoop.Show("Canvas/board"));
                }
            }
        }

        [Fact]
        public void RoomChatTheOtherPlayersInfoWithChangeOwnerTheBuyButtonAndLeavingBackToTheRooms()
        {
            using (Harness game = new Harness())
            {
                Sit(game);
                using (Bot other = Join(game.server, "player2"))
                {
                    game.UntilShown("Canvas/playerRight/player/name: Quốc Bảo");
                    game.Type("inputChat", "Chào bạn");
                    game.Click("btnSendChat");
                    other.Wait(f => f.notify && f.code == (int)WarpNotifyTypeCode.CHAT_NOTIFICATION && (string)f.data["message"] == "Chào bạn");
                    game.UntilShown("chatItem/ChatTxt: Chào bạn");
                    // Sent without waiting for an answer; the room id is taken from player1's
                    // client.
                    other.Send((int)WarpRequestTypeCode.CHAT, new { roomId = Global._G.currentRoom.room.id, message = "Chơi thôi", chatType = 0, data = "" });
                    game.UntilShown("chatItem/ChatTxt: Chơi thôi");
                    // The chat list alternates each sender's name with their message.
                    Assert.Equal(new[] { "Minh Anh", "Chào bạn", "Quốc Bảo", "Chơi thôi" }, Values("chatListView/content"));
                    game.Click("playerRight/player");
                    Assert.NotNull(PlayerLoop.Find("popup_userInfo"));
                    // Called through the request builder directly, not through the info popup.
                    TemplateWarpRequestBuilder.changeOwner(new userRequest { userId = other.userId });
                    game.UntilShown("Canvas/playerRight/player/owner/label: Chủ phòng");
                    // Once player2 owns the room, player1 loses the owner label and gets the ready
                    // button instead.
                    Assert.Empty(PlayerLoop.Show("Canvas/playerMe/player/owner"));
                    Assert.Equal(new[] { "SẴN SÀNG" }, Values("Canvas/buttons"));
                    game.Click("btnBuy");
                    Assert.NotNull(PlayerLoop.Find("popup_topup"));
                    // Going back ends on the list_game scene at the bet list, and the bot is told
                    // that player1 left; the filter skips the bot's own leave.
                    game.Click("Canvas/btnBack");
                    game.Until(() => SceneManager.GetActiveScene().name == "list_game", 5f, "the lobby");
                    game.UntilShown("goldBetGroup/betCell/bet: 100");
                    other.Wait(f => f.notify && f.code == (int)WarpNotifyTypeCode.LEAVE_ROOM && (int)f.data["userId"] != other.userId);
                }
            }
        }

        /// <summary>
        /// Submits the tapped cards and waits for the refusal, which puts them back unpicked in the hand.
        /// </summary>
        static void Refused(Harness game, params string[] cards)
        {
            foreach (string card in cards) game.Click(card);
            // Calls the handler directly instead of clicking, so it also works when the buttons
            // are hidden during player2's turn.
            GameUIController.Instance.SubmitBtn_Click();
            // The first card turning unpicked is the sign that the refusal came back, so cards
            // must not be empty.
            game.Until(() => !GameUIController.Instance.gameManager.cardsOnHand[cards[0]].isSelected, 5f, "the refusal");
            foreach (string card in cards) Assert.Contains("Canvas/hand/" + card + ": <" + card + ">", PlayerLoop.Show());
        }

        [Fact]
        public void APlayOutOfTurnNoCombinationOrNotBeatingTheBoardAndAPassWhenLeadingAreRefusedAndTheCardsStay()
        {
            using (Harness game = new Harness())
            {
                // player1 holds 3_1 4_1 1_1 2_1 5_1 up to 13_1, and player2 holds all of face 2,
                // 1_2 to 13_2.
                using (Bot other = Deal(game, "3_1 4_1"))
                {
                    // Passing is refused while player1 leads the round.
                    GameUIController.Instance.PassBtn_Click();
                    game.UntilShown("Không thể bỏ lượt");
                    // 3_1 with 4_1 is no combination, so the play is refused with a message and
                    // both cards stay in hand.
                    Refused(game, "3_1", "4_1");
                    game.UntilShown("Đánh bài không hợp lệ");
                    game.Click("3_1");
                    game.Click("submit_btn");
                    game.Until(() => Seat("playerRight").isTurn, 5f, "the other player's turn");
                    // A play by player1 out of turn is refused as well.
                    Refused(game, "4_1");
                    // The bot tries a card it does not hold; it gets BAD_REQUEST of type CARDS,
                    // and player1's hand and the board stay as they were.
                    JsonObject notHeld = Cards("4_1");
                    notHeld["type"] = (int)GameRequestTypesCode_TLMNDL.SUBMIT_TURN;
                    Bot.Frame refused = other.Request((int)WarpRequestTypeCode.UPDATE_PEERS, notHeld);
                    Assert.Equal((int)ResultCode.BAD_REQUEST, refused.result);
                    Assert.Equal((int)GAME_MESSAGETYPE.CARDS, (int)refused.data["type"]);
                    Assert.Equal(12, Values("Canvas/hand").Length);
                    Assert.Contains("Canvas/board/3_1: <3_1>", PlayerLoop.Show());
                    Play(other, "5_2");
                    game.Until(() => Seat("playerMe").isTurn, 5f, "the player's turn");
                    // Against player2's 5_2, a 4_1 does not beat it and three cards do not answer
                    // a single card; 6_1 does and is played, leaving 11 in hand.
                    Refused(game, "4_1");
                    Refused(game, "6_1", "7_1", "8_1");
                    game.Click("6_1");
                    game.Click("submit_btn");
                    game.UntilShown("Canvas/board/6_1: <6_1>");
                    Assert.Equal(11, Values("Canvas/hand").Length);
                }
            }
        }
    }
}
