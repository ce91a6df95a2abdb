// Part of the game server stand-in: profiles and rankings: a player's stats per lobby, achievements and
// daily missions with their rewards, friends, passing a room to another player, profile, password and
// avatar changes, and the top lists (richest, highest level, highest level in one game).
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
    public sealed partial class Server
    {
        /// <summary>
        /// Each account's friends, by account id; a friendship holds both ways.
        /// </summary>
        public readonly Dictionary<int, HashSet<int>> friends = new Dictionary<int, HashSet<int>>();

        /// <summary>
        /// The last profile update of each account, with the email and address the client never reads back.
        /// </summary>
        public readonly Dictionary<int, JsonNode> contacts = new Dictionary<int, JsonNode>();

        readonly Dictionary<int, HashSet<int>> claimed = new Dictionary<int, HashSet<int>>();

        void InitProfile()
        {
            UserInfoMade += (info, viewer) =>
            {
                info.mobile = info.mobile ?? string.Empty;
                info.isFriend = viewer != null && FriendsOf(viewer.user.id).Contains(info.user.id);
            };
        }

        static HashSet<int> SetOf(Dictionary<int, HashSet<int>> sets, int id)
        {
            HashSet<int> set;
            if (!sets.TryGetValue(id, out set)) sets[id] = set = new HashSet<int>();
            return set;
        }

        public HashSet<int> FriendsOf(int id) { return SetOf(friends, id); }

        JsonNode Profile(string key) { return data["profile"][key]; }

        /// <summary>
        /// The account's record in a lobby (level, win, loss, exp, archs), from the data file; a lobby it
        /// has no record in gives the new player's one.
        /// </summary>
        JsonNode Record(Account a, int zoneId)
        {
            return Profile("stats")[a.user.userName]?[zoneId.ToString()] ?? Profile("newStat");
        }

        Stat StatOf(Account a, JsonNode zone)
        {
            Stat s = Read<Stat>(Record(a, Int(zone, "id")));
            s.zoneId = Int(zone, "id");
            s.zoneDesc = Str(zone, "desc");
            return s;
        }

        [Handles(WarpRequestTypeCode.GET_USER_STAT)]
        void UserStat(Request r)
        {
            Account a;
            if (!accounts.TryGetValue(r.Int("userId"), out a)) r.Reply((int)ResultCode.BAD_REQUEST);
            else r.Reply(0, new RootStat { data = Profile("zones").AsArray().Select(z => StatOf(a, z)).ToList() });
        }

        List<Achievement> Missions(Account a, string kind)
        {
            return Profile(kind).AsArray().Select(d =>
            {
                Achievement m = Read<Achievement>(d);
                m.actual = System.Math.Min(m.target, Int(Profile("progress")[a.user.userName], m.id.ToString()));
                m.status = SetOf(claimed, a.user.id).Contains(m.id) ? 2 : m.actual >= m.target ? 1 : 0;
                return m;
            }).ToList();
        }

        /// <summary>
        /// Pays a finished item's reward once: an unknown or unfinished item is REWARD_FAIL, a paid one REWARD_TAKEN.
        /// </summary>
        void Claim(Request r, string kind)
        {
            Account a = r.session.account;
            Achievement m = Missions(a, kind).FirstOrDefault(x => x.id == r.Int("id"));
            if (m == null || m.status == 0) r.Reply((int)ResponseData.CODE.REWARD_FAIL);
            else if (m.status == 2) r.Reply((int)ResponseData.CODE.REWARD_TAKEN);
            else
            {
                SetOf(claimed, a.user.id).Add(m.id);
                a.user.gold += m.gold;
                a.user.koin += m.koin;
                r.Reply(0, new Reward { gold = m.gold, koin = m.koin });
            }
        }

        [Handles(WarpRequestTypeCode.GET_USER_ACHIEVEMENT)]
        void UserAchievements(Request r) { r.Reply(0, new RootAchievement { data = Missions(r.session.account, "achievements") }); }

        [Handles(WarpRequestTypeCode.GET_DAILY_MISSION)]
        void DailyMissions(Request r) { r.Reply(0, new RootAchievement { data = Missions(r.session.account, "dailyMissions") }); }

        [Handles(WarpRequestTypeCode.GET_ACHIEVEMENT_BONUS)]
        void ClaimAchievement(Request r) { Claim(r, "achievements"); }

        [Handles(WarpRequestTypeCode.GET_DAILY_BONUS)]
        void ClaimDailyMission(Request r) { Claim(r, "dailyMissions"); }

        [Handles(WarpRequestTypeCode.ADD_FRIENDS)]
        void AddFriend(Request r)
        {
            int me = r.session.account.user.id, id = r.Int("friendId");
            if (id == me || !accounts.ContainsKey(id) || !FriendsOf(me).Add(id)) r.Reply((int)ResultCode.BAD_REQUEST);
            else
            {
                FriendsOf(id).Add(me);
                r.Reply(0);
            }
        }

        [Handles(WarpRequestTypeCode.DELETE_FRIEND)]
        void DeleteFriend(Request r)
        {
            int me = r.session.account.user.id, id = r.Int("friendId");
            if (!FriendsOf(me).Remove(id)) r.Reply((int)ResultCode.BAD_REQUEST);
            else
            {
                FriendsOf(id).Remove(me);
                r.Reply(0);
            }
        }

        /// <summary>
        /// The room's owner passes it to another player at the table, outside a match; the room hears PASS_OWNER.
        /// </summary>
        [Handles(WarpRequestTypeCode.CHANGE_OWNER)]
        void ChangeOwner(Request r)
        {
            GameRoom room = r.session.room;
            Session to = room == null ? null : room.players.FirstOrDefault(p => p.account.user.id == r.Int("userId"));
            if (to == null || to == r.session || room.owner != r.session || room.started) r.Reply((int)ResultCode.BAD_REQUEST);
            else
            {
                room.PassOwner(to);
                r.Reply(0);
            }
        }

        [Handles(WarpRequestTypeCode.UPDATE_INFO)]
        void UpdateInfo(Request r)
        {
            UserData u = r.session.account.user;
            string name = r.Str("name");
            if (name.Length < 4 || name.Length > 25)
            {
                r.Reply((int)MessageID.FAIL);
                return;
            }
            u.displayName = name;
            u.mobile = r.Str("mobile");
            u.passport = r.Int("passport");
            u.gender = r.Int("gender");
            contacts[u.id] = r.data;
            r.Reply((int)MessageID.SUCCESS);
        }

        [Handles(WarpRequestTypeCode.CHANGE_PASS)]
        void ChangePassword(Request r)
        {
            Account a = r.session.account;
            string old = r.Str("oldPassword"), next = r.Str("newPassword");
            MessageID code = a.password != old ? MessageID.PASSWORD_NOT_MATCH
                : next == old ? MessageID.NEW_PASSWORD_AND_OLD_MATCH
                : next.Length < 4 || next.Length > 12 ? MessageID.PASSWORD_LENGTH_ERROR
                : MessageID.SUCCESS;
            if (code == MessageID.SUCCESS) a.password = next;
            r.Reply((int)code);
        }

        [Handles(WarpRequestTypeCode.UPDATE_AVATAR)]
        void UpdateAvatar(Request r)
        {
            if (r.Str("avatar").Length == 0) r.Reply((int)ResultCode.BAD_REQUEST);
            else
            {
                r.session.account.user.avatar = r.Str("avatar");
                r.Reply(0);
            }
        }

        /// <summary>
        /// An account as a row of a top list; with a lobby, its level, exp and archs there.
        /// </summary>
        TopUser Top(Account a, int zoneId)
        {
            TopUser t = new TopUser { id = a.user.id, displayName = a.user.displayName, avatar = a.user.avatar, gold = a.user.gold };
            t.allLevel = Profile("zones").AsArray().Sum(z => Int(Record(a, Int(z, "id")), "level"));
            if (zoneId == 0) return t;
            JsonNode record = Record(a, zoneId);
            t.level = Int(record, "level");
            t.exp = Int(record, "exp");
            t.target = 100 * (t.level + 1);
            t.archs = Read<Stat>(record).archs;
            return t;
        }

        /// <summary>
        /// Every account ranked by the key (then exp, then gold): the first 20 and the asker's own row.
        /// </summary>
        void Rank(Request r, int zoneId, System.Func<TopUser, long> key)
        {
            List<TopUser> ranked = accounts.Values.Select(a => Top(a, zoneId)).OrderByDescending(key).ThenByDescending(t => t.exp).ThenByDescending(t => t.gold).ToList();
            for (int i = 0; i < ranked.Count; i++) ranked[i].position = i + 1;
            r.Reply(0, new RootTopUser { topUsers = ranked.Take(20).ToList(), myPosition = ranked.First(t => t.id == r.session.account.user.id) });
        }

        [Handles(WarpRequestTypeCode.TOP_GOLD)]
        void TopGold(Request r) { Rank(r, 0, t => t.gold); }

        [Handles(WarpRequestTypeCode.GET_TOP_ALLLEVEL)]
        void TopLevel(Request r) { Rank(r, 0, t => t.allLevel); }

        [Handles(WarpRequestTypeCode.TOP_LEVEL_BY_GAME)]
        void TopLevelByGame(Request r) { Rank(r, r.Int("zone_id"), t => t.level); }
    }
}
