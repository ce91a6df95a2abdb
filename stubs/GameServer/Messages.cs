// Part of the game server stand-in: the friends list with each friend's online state, and the inbox:
// messages sent to a friend, the gift messages the data file seeds for every new account, reading,
// deleting, and claiming gifts onto the balance; the lobby's message badge counts the unread ones.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
    public sealed partial class Server
    {
        /// <summary>
        /// Each account's messages by account id, newest first; status 1 is read (a gift: claimed).
        /// </summary>
        public readonly Dictionary<int, List<Message>> inboxes = new Dictionary<int, List<Message>>();

        int nextMessageId = 1;

        void InitMessages()
        {
            foreach (Account a in accounts.Values.ToList()) SeedInbox(a);
            AccountMade += SeedInbox;
        }

        void SeedInbox(Account a)
        {
            JsonNode seed = data["messages"];
            foreach (JsonNode gift in seed["gifts"].AsArray())
                Deliver(a, new Message { type = (int)MessageType.CLAIMABLE, senderName = Str(seed, "sender"), title = Str(gift, "title"), content = Str(gift, "content"), value = Int(gift, "value") });
        }

        public List<Message> InboxOf(int id)
        {
            List<Message> inbox;
            if (!inboxes.TryGetValue(id, out inbox)) inboxes[id] = inbox = new List<Message>();
            return inbox;
        }

        public void Deliver(Account to, Message m)
        {
            m.id = nextMessageId++;
            m.createdDate = DateTime.Now.ToString("dd/MM/yyyy HH:mm");
            InboxOf(to.user.id).Insert(0, m);
            Recount(to);
        }

        void Recount(Account a)
        {
            MessageCount(a).countMsg = InboxOf(a.user.id).Count(m => m.status == 0);
        }

        [Handles(WarpRequestTypeCode.GET_FRIENDS)]
        void GetFriends(Request r)
        {
            r.Reply(0, new RootFriend
            {
                friends = FriendsOf(r.session.account.user.id).Select(id => accounts[id].user).Select(u => new UserData
                {
                    id = u.id, displayName = u.displayName, avatar = u.avatar, gold = u.gold, koin = u.koin, gender = u.gender,
                    online = SessionOf(u.id) != null && SessionOf(u.id).connection != null
                }).ToList()
            });
        }

        [Handles(WarpRequestTypeCode.SEND_MESSAGE)]
        void SendMessage(Request r)
        {
            UserData me = r.session.account.user;
            if (!FriendsOf(me.id).Contains(r.Int("userId")) || r.Str("title").Length == 0 || r.Str("message").Length == 0)
            {
                r.Reply((int)ResultCode.BAD_REQUEST);
                return;
            }
            Deliver(accounts[r.Int("userId")], new Message { senderId = me.id, senderName = me.displayName, senderAvatar = me.avatar, title = r.Str("title"), content = r.Str("message") });
            r.Reply(0);
        }

        /// <summary>
        /// One page (of 20) of the inbox; status -1 takes every message, another value only those with it.
        /// </summary>
        [Handles(WarpRequestTypeCode.GET_MESSAGES)]
        void GetMessages(Request r)
        {
            int status = r.Int("status", -1);
            r.Reply(0, new RootMessage { messages = InboxOf(r.session.account.user.id).Where(m => status == -1 || m.status == status).Skip(20 * r.Int("page")).Take(20).ToList() });
        }

        [Handles(WarpRequestTypeCode.READ_MESSAGE)]
        void ReadMessage(Request r)
        {
            Message m = InboxOf(r.session.account.user.id).FirstOrDefault(x => x.id == r.Int("msgId"));
            if (m == null)
            {
                r.Reply((int)ResultCode.BAD_REQUEST);
                return;
            }
            if (m.type == (int)MessageType.NORMAL) m.status = 1;
            Recount(r.session.account);
            r.Reply(0, new RootMessage { message = m });
        }

        [Handles(WarpRequestTypeCode.DELETE_MESSAGES)]
        void DeleteMessages(Request r)
        {
            HashSet<string> ids = new HashSet<string>(r.Str("msgIds").Split(','));
            int removed = InboxOf(r.session.account.user.id).RemoveAll(m => ids.Contains(m.id.ToString()));
            Recount(r.session.account);
            r.Reply(removed > 0 ? 0 : (int)ResultCode.BAD_REQUEST);
        }

        /// <summary>
        /// Pays one gift (claimRequest's value is its id) or every unclaimed one ("all") in koin: an unknown
        /// gift, or none at all, is REWARD_FAIL; a gift already claimed, or nothing left to claim, REWARD_TAKEN.
        /// </summary>
        void ClaimMessageReward(Request r)
        {
            Account a = r.session.account;
            List<Message> gifts = InboxOf(a.user.id).Where(m => m.type == (int)MessageType.CLAIMABLE && (r.Str("value") == "all" || m.id.ToString() == r.Str("value"))).ToList();
            List<Message> open = gifts.Where(m => m.status == 0).ToList();
            if (gifts.Count == 0) r.Reply((int)ResponseData.CODE.REWARD_FAIL);
            else if (open.Count == 0) r.Reply((int)ResponseData.CODE.REWARD_TAKEN);
            else
            {
                foreach (Message m in open) m.status = 1;
                Recount(a);
                Credit(a, 0, open.Sum(m => (long)m.value), (int)UpdateMoneyTypeCode.MESSAGE_CLAIM);
                r.Reply(0);
            }
        }
    }
}
