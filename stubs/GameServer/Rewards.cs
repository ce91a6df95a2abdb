// Part of the game server stand-in: the daily login (CURRENT_DAILY_LOGIN, and CLAIM_REWARD of the
// consecutive-login type, once a day of the server's clock; an inbox gift's claim is paid by Messages.cs)
// and cash-out (REWARD_LIST, CASHOUT paid in gold, CASHOUT_HISTORY). A player's login streak comes from data.json's dailyLogin.loginDays (1 if unlisted).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
    public sealed partial class Server
    {
        readonly Dictionary<int, int> dailyClaimedOn = new Dictionary<int, int>();
        readonly Dictionary<int, List<CashoutData>> cashouts = new Dictionary<int, List<CashoutData>>();
        int nextCashoutId = 1000;

        int Today { get { return (int)(now / 86400); } }

        int LoginDays(Account a)
        {
            JsonNode days = data["dailyLogin"]["loginDays"][a.user.userName];
            return days == null ? 1 : (int)days;
        }

        bool ClaimedToday(Account a)
        {
            int day;
            return dailyClaimedOn.TryGetValue(a.user.id, out day) && day == Today;
        }

        [Handles(WarpRequestTypeCode.CURRENT_DAILY_LOGIN)]
        void CurrentDailyLogin(Request r)
        {
            r.Reply(0, new JsonObject { ["days"] = LoginDays(r.session.account), ["claimed"] = ClaimedToday(r.session.account) });
        }

        /// <summary>
        /// Pays the reward of the claim's ClaimType; other features add their types here.
        /// </summary>
        [Handles(WarpRequestTypeCode.CLAIM_REWARD)]
        void ClaimReward(Request r)
        {
            if (r.Int("type") == (int)ClaimType.CONSECUTIVE_LOGIN) ClaimDailyLogin(r);
            else if (r.Int("type") == (int)ClaimType.MESSAGE) ClaimMessageReward(r);
            else r.Reply((int)ResponseData.CODE.REWARD_FAIL);
        }

        /// <summary>
        /// Today's reward: the streak's day in days_login, plus the consecutive_days_login bonus the streak reaches.
        /// </summary>
        void ClaimDailyLogin(Request r)
        {
            Account a = r.session.account;
            if (ClaimedToday(a))
            {
                r.Reply((int)ResponseData.CODE.REWARD_TAKEN);
                return;
            }
            DailyLogin config = Read<DailyLogin>(data["dailyLogin"]);
            int days = LoginDays(a), bonus = config.consecutive_days_login.days.IndexOf(days);
            long gold = config.days_login.gold[(days - 1) % config.days_login.gold.Count] + (bonus < 0 ? 0 : config.consecutive_days_login.gold[bonus]);
            dailyClaimedOn[a.user.id] = Today;
            Credit(a, 1, gold, (int)UpdateMoneyTypeCode.BONUS);
            r.Reply(0);
        }

        List<CashoutData> Cashouts(Account a)
        {
            List<CashoutData> list;
            if (cashouts.TryGetValue(a.user.id, out list)) return list;
            JsonNode seed = data["cashout"]["history"][a.user.userName];
            return cashouts[a.user.id] = seed == null ? new List<CashoutData>() : Read<List<CashoutData>>(seed);
        }

        [Handles(WarpRequestTypeCode.REWARD_LIST)]
        void RewardList(Request r)
        {
            r.Reply(0, new RootCashout { rewards = Read<List<CashoutData>>(data["cashout"]["rewards"]) });
        }

        [Handles(WarpRequestTypeCode.CASHOUT)]
        void Cashout(Request r)
        {
            CashoutData reward = Read<List<CashoutData>>(data["cashout"]["rewards"]).FirstOrDefault(x => x.id == r.Int("id"));
            UserData u = r.session.account.user;
            if (reward == null) r.Reply((int)ResultCode.BAD_REQUEST);
            else if (reward.gold > u.gold) r.Reply((int)ResultCode.NOT_ENOUGH_MONEY);
            else
            {
                u.gold -= reward.gold;
                CashoutData request = new CashoutData { id = nextCashoutId++, name = reward.name, gold = reward.gold, status = (int)CastOutStatus.NEW, createdDate = DateTime.Now.ToString("yyyy-MM-dd") };
                Cashouts(r.session.account).Insert(0, request);
                r.Reply(0, request);
            }
        }

        [Handles(WarpRequestTypeCode.CASHOUT_HISTORY)]
        void CashoutHistory(Request r)
        {
            r.Reply(0, new RootCashoutHistory { history = Cashouts(r.session.account) });
        }
    }
}
