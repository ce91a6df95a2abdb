// Part of the game server stand-in: login of the three kinds, sessions, sign-out, user info and
// keep-alives.
using System.Text.Json.Nodes;

namespace GameServer
{
    public sealed partial class Server
    {
        void InitAccounts()
        {
            foreach (JsonNode seed in data["accounts"].AsArray())
            {
                Account a = NewAccount((string)seed["userName"], (string)seed["password"]);
                a.user.displayName = (string)seed["displayName"];
            }
        }

        [Handles(WarpRequestTypeCode.AUTH, anonymous = true)]
        void Login(Request r)
        {
            Account account = null;
            int loginType = r.Int("loginType");
            string deviceId = r.Str("deviceId");
            if (loginType == (int)LoginType.USER_PASS)
            {
                string userName = r.Str("username");
                account = FindAccount(a => a.user.userName == userName);
                if (account == null || account.password != r.Str("password"))
                {
                    r.Reply((int)MessageID.FAIL);
                    return;
                }
            }
            else if (loginType == (int)LoginType.QUICK_LOGIN && deviceId.Length > 0)
            {
                account = FindAccount(a => a.deviceId == deviceId && a.user.userName.StartsWith("guest"));
                if (account == null)
                {
                    account = NewAccount("guest" + nextAccountId, string.Empty);
                    account.deviceId = deviceId;
                }
            }
            else if (loginType == (int)LoginType.FACEBOOK && r.Str("fbId").Length > 0 && r.Str("fbToken").Length > 0)
            {
                string fbId = r.Str("fbId");
                account = FindAccount(a => a.user.faceBookId == fbId);
                if (account == null)
                {
                    account = NewAccount("fb" + fbId, string.Empty);
                    account.user.faceBookId = fbId;
                    account.user.displayName = "FB " + fbId.Substring(fbId.Length - 4);
                }
            }
            if (account == null)
            {
                r.Reply((int)MessageID.FAIL);
                return;
            }
            if (account.blocked)
            {
                r.Reply((int)MessageID.USER_IS_BLOCK);
                return;
            }
            if (account.deviceId.Length == 0) account.deviceId = deviceId;
            foreach (Session old in sessions.Values)
            {
                if (old.account == account)
                {
                    sessions.Remove(old.id);
                    if (SessionClosed != null) SessionClosed(old);
                    break;
                }
            }
            Session s = new Session { account = account, connection = r.connection };
            do { s.id = random.Next(1, int.MaxValue); } while (sessions.ContainsKey(s.id));
            sessions[s.id] = s;
            r.session = s;
            r.Reply((int)MessageID.SUCCESS, new RootUserData { sessionid = s.id, desc = account.user });
        }

        [Handles(WarpRequestTypeCode.SIGNOUT)]
        void SignOut(Request r)
        {
            sessions.Remove(r.session.id);
            if (SessionClosed != null) SessionClosed(r.session);
            r.Reply(0);
        }

        [Handles(WarpRequestTypeCode.SEND_KEEP_ALIVE, anonymous = true)]
        void KeepAlive(Request r)
        {
            r.Reply(0);
        }

        [Handles(WarpRequestTypeCode.GET_USER_INFO)]
        void UserInfo(Request r)
        {
            Account a;
            if (!accounts.TryGetValue(r.Int("userId"), out a))
            {
                r.Reply((int)ResultCode.BAD_REQUEST);
                return;
            }
            r.Reply(0, UserInfoOf(a, r.session.account));
        }

        /// <summary>
        /// What a viewer sees of an account; features that know more (friends) fill it in.
        /// </summary>
        public RootUserInfo UserInfoOf(Account a, Account viewer)
        {
            RootUserInfo info = new RootUserInfo { user = a.user, mobile = a.user.mobile, passport = a.user.passport };
            if (UserInfoMade != null) UserInfoMade(info, viewer);
            return info;
        }

        public event System.Action<RootUserInfo, Account> UserInfoMade;
    }
}
