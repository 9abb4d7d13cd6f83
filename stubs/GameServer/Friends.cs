// Part of the game server stand-in: the friend, real-friend and first-look APIs. The server keeps
// the other players and the links between players (requests, friendships, achievement requests);
// every reply carries the lists as this player sees them.
using System;
using System.Collections.Generic;
using System.Linq;
using LitJson;

namespace GameServer
{
    /// <summary>Another player the friend APIs can name.</summary>
    public class FriendUser
    {
        public int Id;
        public string Name;
        public int Level = 1;
        public int LastLoginUnixtime;
        /// <summary>The deck, slot 1 first: unit master ids 1..3 with their level and reinforce count.</summary>
        public List<FriendCard> Deck = new List<FriendCard>();
        /// <summary>Still on the beginner quests (first look's beginner_flg).</summary>
        public bool Beginner;
    }

    public class FriendCard
    {
        public int MstCardId;
        public int Level = 1;
        public int Reinforce;
    }

    /// <summary>A link from one player to another: a pending request (From asked To) or a friendship.</summary>
    public class FriendLink
    {
        public int From;
        public int To;
        /// <summary>When the request was sent.</summary>
        public int Unixtime;
        public int FavoriteFlg;
        public int Point;
        public int LastRentalUnixtime;
        public int LimitRentalUnixtime;
        /// <summary>Achievements unlocked with this real friend.</summary>
        public int AchivementProgress;

        public bool Joins(int a, int b) { return (From == a && To == b) || (From == b && To == a); }
    }

    public partial class Server
    {
        // Result codes the client tells apart (TownAvatarDetail.CallbackFriendApply).
        public const int FriendResultOk = 0;
        public const int FriendResultAlreadyFriend = 1;
        public const int FriendResultAlreadyRequested = 2;
        public const int FriendResultAlreadyDeleted = 5;
        public const int FriendResultWithdrawn = 6;
        public const int FriendResultRealFriendRequested = 9;
        /// <summary>No such player (or this player): any other code, which the client shows as an error.</summary>
        public const int FriendResultNoSuchUser = 10;

        /// <summary>How long a request waits for an answer.</summary>
        public int FriendRequestSeconds = 7 * 24 * 60 * 60;

        /// <summary>The other players, by id.</summary>
        public readonly Dictionary<int, FriendUser> FriendUsers = new Dictionary<int, FriendUser>();

        /// <summary>Pending friend requests and friendships.</summary>
        public readonly List<FriendLink> FriendRequests = new List<FriendLink>();
        public readonly List<FriendLink> Friends = new List<FriendLink>();

        /// <summary>Pending real-friend requests, real friendships, and pending achievement unlocks between real friends.</summary>
        public readonly List<FriendLink> RealFriendRequests = new List<FriendLink>();
        public readonly List<FriendLink> RealFriends = new List<FriendLink>();
        public readonly List<FriendLink> AchivementRequests = new List<FriendLink>();

        /// <summary>Achievements this player may unlock with real friends, and how many it has.</summary>
        public int RealFriendAchivementLimit = 5;
        public int RealFriendAchivementProgress;

        /// <summary>Players this player has already looked at (first look).</summary>
        public readonly HashSet<int> FirstLooked = new HashSet<int>();

        static int FriendNow() { return (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds(); }

        void AddFriendApis()
        {
            int now = FriendNow();
            AddFriendUser(2001, "アリス", 12, now - 600, false, 1, 2);
            AddFriendUser(2002, "ボブ", 30, now - 86400, false, 3, 3, 1);
            AddFriendUser(2003, "キャロル", 3, now - 60, true, 2);
            AddFriendUser(2004, "ダン", 45, now - 3600, false, 3, 2, 1);
            // One request of each kind waits for this player.
            FriendRequests.Add(new FriendLink { From = 2002, To = UserId, Unixtime = now - 3600 });
            RealFriendRequests.Add(new FriendLink { From = 2003, To = UserId, Unixtime = now - 3600 });

            // Friends: each takes the other player's id and answers result.result (direct:
            // friend_result_send/_allow.result) with the lists.
            apis["/verified/friend/request/direct"] = param =>
            {
                int to = (int)param["to_trn_user_id"];
                var data = Object();
                if (FriendRequests.Exists(l => l.From == to && l.To == UserId))
                {
                    // A direct request to a player who has already asked this one allows theirs at once.
                    data["friend_result_allow"] = FriendResult(AllowRequest(FriendRequests, Friends, to));
                    data["friend_result_send"] = FriendResult(FriendResultOk);
                    return FriendListsReply(data);
                }
                int result = SendRequest(FriendRequests, Friends, to);
                if (result == FriendResultOk && RealFriendRequests.Exists(l => l.From == UserId && l.To == to))
                    result = FriendResultRealFriendRequested;
                if (result == FriendResultOk)
                    FriendRequests.Add(new FriendLink { From = UserId, To = to, Unixtime = FriendNow() });
                data["friend_result_send"] = FriendResult(result);
                return FriendListsReply(data);
            };
            apis["/verified/friend/request/allow"] = param =>
                FriendListsReply("result", AllowRequest(FriendRequests, Friends, (int)param["from_trn_user_id"]));
            apis["/verified/friend/request/deny"] = param =>
                FriendListsReply("result", DropLink(FriendRequests, (int)param["from_trn_user_id"], UserId, FriendResultWithdrawn));
            apis["/verified/friend/request/cancel"] = param =>
                FriendListsReply("result", DropLink(FriendRequests, UserId, (int)param["to_trn_user_id"], FriendResultWithdrawn));
            apis["/verified/friend/delete"] = param =>
            {
                int friend = (int)param["friend_trn_user_id"];
                return FriendListsReply("result", DropLink(Friends, friend, UserId, FriendResultAlreadyDeleted, true));
            };

            // Real friends: the same, answered under real_friend_result.
            apis["/verified/realfriend/request/send"] = param =>
            {
                int to = (int)param["to_trn_user_id"];
                int result = SendRequest(RealFriendRequests, RealFriends, to);
                if (result == FriendResultOk)
                    RealFriendRequests.Add(new FriendLink { From = UserId, To = to, Unixtime = FriendNow() });
                return RealFriendListsReply(false, result);
            };
            apis["/verified/realfriend/request/allow"] = param =>
                RealFriendListsReply(false, AllowRequest(RealFriendRequests, RealFriends, (int)param["from_trn_user_id"]));
            apis["/verified/realfriend/request/deny"] = param =>
                RealFriendListsReply(false, DropLink(RealFriendRequests, (int)param["from_trn_user_id"], UserId, FriendResultWithdrawn));
            apis["/verified/realfriend/request/cancel"] = param =>
                RealFriendListsReply(false, DropLink(RealFriendRequests, UserId, (int)param["to_trn_user_id"], FriendResultWithdrawn));
            apis["/verified/realfriend/delete"] = param =>
            {
                int friend = (int)param["friend_trn_user_id"];
                AchivementRequests.RemoveAll(l => l.Joins(friend, UserId));
                return RealFriendListsReply(false, DropLink(RealFriends, friend, UserId, FriendResultAlreadyDeleted, true));
            };
            apis["/verified/realfriend/refresh"] = param => RealFriendListsReply(true, null);

            // Achievements: this player asks a real friend to unlock one with it; allowing one a
            // real friend asked for counts it (up to the limit) for this player and for that friend.
            apis["/verified/realfriend/achivements/send"] = param =>
            {
                int to = (int)param["to_trn_user_id"];
                if (RealFriends.Exists(l => l.Joins(to, UserId)) && !AchivementRequests.Exists(l => l.From == UserId && l.To == to))
                    AchivementRequests.Add(new FriendLink { From = UserId, To = to, Unixtime = FriendNow() });
                return RealFriendListsReply(true, null);
            };
            apis["/verified/realfriend/achivements/allow"] = param =>
            {
                int from = (int)param["from_trn_user_id"];
                var link = RealFriends.Find(l => l.Joins(from, UserId));
                if (AchivementRequests.RemoveAll(l => l.From == from && l.To == UserId) > 0 && link != null
                    && RealFriendAchivementProgress < RealFriendAchivementLimit)
                {
                    RealFriendAchivementProgress++;
                    link.AchivementProgress++;
                }
                return RealFriendListsReply(true, null);
            };
            apis["/verified/realfriend/achivements/deny"] = param =>
            {
                int from = (int)param["from_trn_user_id"];
                AchivementRequests.RemoveAll(l => l.From == from && l.To == UserId);
                return RealFriendListsReply(true, null);
            };

            // First look: for each id asked (an object keyed "0", "1", ...), whether this player
            // looks at that player for the first time, and whether that player is a beginner.
            apis["/verified/firstlook/check"] = param =>
            {
                var result = Object();
                foreach (KeyValuePair<string, JsonData> asked in param["target_trn_user_id_list"])
                {
                    int id = (int)asked.Value;
                    FriendUser user;
                    if (!FriendUsers.TryGetValue(id, out user))
                        continue;
                    var entry = Object();
                    entry["target_trn_user_id"] = id;
                    entry["firstlook_flg"] = FirstLooked.Add(id);
                    entry["beginner_flg"] = user.Beginner;
                    result[id.ToString()] = entry;
                }
                var data = Object();
                data["result"] = result;
                return data;
            };
        }

        void AddFriendUser(int id, string name, int level, int lastLogin, bool beginner, params int[] deck)
        {
            var user = new FriendUser { Id = id, Name = name, Level = level, LastLoginUnixtime = lastLogin, Beginner = beginner };
            foreach (var mstCardId in deck)
                user.Deck.Add(new FriendCard { MstCardId = mstCardId, Level = level, Reinforce = level / 10 });
            FriendUsers[id] = user;
        }

        // A request from this player to another: refused when the player is unknown, already a
        // friend or when a request between the two waits.
        int SendRequest(List<FriendLink> requests, List<FriendLink> friends, int to)
        {
            if (to == UserId || !FriendUsers.ContainsKey(to))
                return FriendResultNoSuchUser;
            if (friends.Exists(l => l.Joins(to, UserId)))
                return FriendResultAlreadyFriend;
            if (requests.Exists(l => l.Joins(to, UserId)))
                return FriendResultAlreadyRequested;
            return FriendResultOk;
        }

        // Allowing the request another player sent this one makes them friends.
        int AllowRequest(List<FriendLink> requests, List<FriendLink> friends, int from)
        {
            var request = requests.Find(l => l.From == from && l.To == UserId);
            if (request == null)
                return FriendResultWithdrawn;
            requests.Remove(request);
            friends.Add(new FriendLink { From = from, To = UserId, Unixtime = request.Unixtime });
            return FriendResultOk;
        }

        // Removes the link from -> to (either way when both is set); missingResult when there is none.
        static int DropLink(List<FriendLink> links, int from, int to, int missingResult, bool both = false)
        {
            int removed = links.RemoveAll(l => both ? l.Joins(from, to) : l.From == from && l.To == to);
            return removed > 0 ? FriendResultOk : missingResult;
        }

        static JsonData FriendResult(int result)
        {
            var data = Object();
            data["result"] = result;
            return data;
        }

        JsonData FriendListsReply(string resultKey, int result)
        {
            var data = Object();
            data[resultKey] = FriendResult(result);
            return FriendListsReply(data);
        }

        JsonData FriendListsReply(JsonData data = null)
        {
            data = data ?? Object();
            data["friend_detail_list"] = FriendDetails(Friends, true, false);
            data["friend_request_detail_list"] = FriendDetails(FriendRequests.Where(l => l.From == UserId), false, false);
            data["friend_requested_detail_list"] = FriendDetails(FriendRequests.Where(l => l.To == UserId), false, false);
            return data;
        }

        // The request commands read real_friend_result; refresh and the achievement commands read
        // the achievement counts and each friend's progress instead.
        JsonData RealFriendListsReply(bool achivement, int? result)
        {
            var data = Object();
            if (result.HasValue)
                data["real_friend_result"] = FriendResult(result.Value);
            data["real_friend_detail_list"] = FriendDetails(RealFriends, true, achivement);
            data["real_friend_request_detail_list"] = FriendDetails(RealFriendRequests.Where(l => l.From == UserId), false, false);
            data["real_friend_requested_detail_list"] = FriendDetails(RealFriendRequests.Where(l => l.To == UserId), false, false);
            if (achivement)
            {
                data["real_friend_achivement_limit"] = RealFriendAchivementLimit;
                data["real_friend_achivement_progress"] = RealFriendAchivementProgress;
            }
            return data;
        }

        // This player's side of each link: the other player, as an array of details.
        JsonData FriendDetails(IEnumerable<FriendLink> links, bool friend, bool achivement)
        {
            var list = ArrayOf();
            foreach (var link in links.Where(l => l.From == UserId || l.To == UserId))
            {
                var user = FriendUsers[link.From == UserId ? link.To : link.From];
                var item = FriendPeople(user);
                if (friend)
                {
                    item["favorite_flg"] = link.FavoriteFlg;
                    // 1: this player asked, 2: the other player did.
                    item["direction"] = link.From == UserId ? 1 : 2;
                    item["last_rental_unixtime"] = link.LastRentalUnixtime;
                    item["limit_rental_unixtime"] = link.LimitRentalUnixtime;
                    item["point"] = link.Point;
                    if (achivement)
                        item["achivement_progress"] = link.AchivementProgress;
                }
                else
                    item["limit_request_unixtime"] = link.Unixtime + FriendRequestSeconds;
                list.Add(item);
            }
            return list;
        }

        // A player as CopyJsonToPeople reads one: account, level and the deck keyed by slot "1".."6".
        static JsonData FriendPeople(FriendUser user)
        {
            var item = Object();
            item["trn_user_id"] = user.Id;
            var account = Object();
            account["name"] = user.Name;
            account["last_login_unixtime"] = user.LastLoginUnixtime;
            account["last_login_datetime"] = DateTimeOffset.FromUnixTimeSeconds(user.LastLoginUnixtime).ToString("yyyy-MM-dd HH:mm:ss");
            item["user_account"] = account;
            var level = Object();
            level["level"] = user.Level;
            item["user_level"] = level;
            var deck = Object();
            for (int i = 0; i < user.Deck.Count; i++)
            {
                var card = Object();
                card["mst_card_id"] = user.Deck[i].MstCardId;
                card["card_level"] = user.Deck[i].Level;
                card["reinforce_count"] = user.Deck[i].Reinforce;
                deck[(i + 1).ToString()] = card;
            }
            item["deck"] = deck;
            item["user_deck_id"] = 1;
            return item;
        }
    }
}
