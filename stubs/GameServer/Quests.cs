// Part of the game server stand-in: tutorial progress, quests (refresh, open tickets, continues),
// raids (attack, help requests) and the Photon access point, answered from the player state below.
using System;
using System.Collections.Generic;
using System.Linq;
using Circle.Common.SCWeb;
using LitJson;

namespace GameServer
{
    /// <summary>A stamina of the player ("1" for quests, "2" for event quests).</summary>
    public class ActionPointState
    {
        public string Id;
        public string Name;
        public string Unit;
        public int Value;
        public int ValueMax;
        public int SecondsPerPoint;
        // The time Value was last worked out, as a real server sends it; from it the client adds what has recovered since.
        public int LastUpdateUnixtime = (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds();
    }

    /// <summary>A step of a quest: its type (0 none, 2 gacha, 4 battle, 7 helper), gold and enemies.</summary>
    public class QuestStepState
    {
        public int Type;
        public int Reward;
        public List<int> EnemyIds = new List<int>();
    }

    /// <summary>A quest of a chapter, as the player plays it.</summary>
    public class QuestState
    {
        public int ChapterId;
        public int ChapterType;
        public string ChapterName;
        public int Level;
        public int LimitUnixtime;
        public int QuestNo;
        public string Name;
        public int Cost;
        public int SingleQuizWeightId;
        public int MultiQuizWeightId;
        public string ActionPointId = "1";
        public int TeamId = 1;
        public int HelperUserId;
        public List<QuestStepState> Steps = new List<QuestStepState>();
    }

    /// <summary>A raid boss found by a player; helpers attack it until its life is gone.</summary>
    public class RaidState
    {
        public int TrnUserId;
        public long TrnUserRaidId;
        public int MstChapterId;
        public int QuestNo;
        public int StartUnixtime;
        public int LimitUnixtime;
        public int Life;
        public int TotalAttackCount;
        public int HelpFriendEnableFlg = 1;
        public int HelpPublicEnableFlg = 1;
        public int MstRaidId;
        public string Name;
        public int RaidLevel;
        public int RaidLife;
        public int Power;
        public int MstEnemyId;
    }

    /// <summary>An attack sent to a raid (/verified/raid/attack).</summary>
    public class RaidAttackState
    {
        public int ToTrnUserId;
        public long ToTrnUserRaidId;
        public int FullPowerFlg;
        public int FriendTrnUserId;
        public int UseSupplyFlg;
    }

    public partial class Server
    {
        /// <summary>Tutorial progress: set number -> flag numbers set.</summary>
        public readonly SortedDictionary<int, SortedSet<int>> ProgressFlags = new SortedDictionary<int, SortedSet<int>>();

        /// <summary>The player's level and experience.</summary>
        public int PlayerLevel = 1;
        public int PlayerCurrentExp;
        public int PlayerNextExp = 100;

        /// <summary>The player's staminas by id.</summary>
        public readonly Dictionary<string, ActionPointState> ActionPoints = new Dictionary<string, ActionPointState>
        {
            { "1", new ActionPointState { Id = "1", Name = "スタミナ", Unit = "", Value = 30, ValueMax = 50, SecondsPerPoint = 180 } },
            { "2", new ActionPointState { Id = "2", Name = "討伐スタミナ", Unit = "", Value = 5, ValueMax = 5, SecondsPerPoint = 1800 } },
        };

        /// <summary>The quest the player is on.</summary>
        public QuestState CurrentQuest = new QuestState
        {
            ChapterId = 1, ChapterName = "はじまりの森", QuestNo = 1, Name = "森の入口", Cost = 5,
            SingleQuizWeightId = 101, MultiQuizWeightId = 102,
            Steps = { new QuestStepState { Type = 4, Reward = 100, EnemyIds = { 1, 2 } }, new QuestStepState { Type = 2, Reward = 50 } },
        };

        /// <summary>Open tickets held, and the quest one opens (for TicketOpenSeconds).</summary>
        public int OpenTickets = 1;
        public int TicketOpenSeconds = 3600;
        public QuestState TicketQuest = new QuestState
        {
            ChapterId = 90, ChapterType = 2, ChapterName = "秘密の扉", QuestNo = 1, Name = "扉の向こう", Cost = 10,
            SingleQuizWeightId = 901, MultiQuizWeightId = 902,
            Steps = { new QuestStepState { Type = 4, Reward = 500, EnemyIds = { 90 } } },
        };

        /// <summary>Quests where a booster may be used.</summary>
        public readonly List<int> BoosterQuestEnableIds = new List<int>();

        /// <summary>Real money a continue costs (free money is spent first), and the continues made.</summary>
        public int ContinueCost = 5;
        public readonly List<int[]> Continues = new List<int[]>();

        /// <summary>Raids of this player and of others, and the attacks sent.</summary>
        public readonly List<RaidState> Raids = new List<RaidState>();
        public readonly List<RaidAttackState> RaidAttacks = new List<RaidAttackState>();

        /// <summary>Photon access point by host user id; hosts not listed get the default.</summary>
        public readonly Dictionary<int, string> PhotonAccessPoints = new Dictionary<int, string>();
        public string PhotonDefaultAccessPoint = "jp";

        void AddQuestApis()
        {
            // {} -> user_progress {set_no: {flag: [...]}}
            apis["/verified/tutorial/progress/get"] = param => UserProgress();
            // {set_no, flag_nos[]}: the flags are added to the set
            apis["/verified/tutorial/progress/set"] = param =>
            {
                int setNo = (int)param["set_no"];
                if (!ProgressFlags.ContainsKey(setNo))
                    ProgressFlags[setNo] = new SortedSet<int>();
                foreach (JsonData flag in param["flag_nos"])
                    ProgressFlags[setNo].Add((int)flag);
                return UserProgress();
            };

            // {} -> user_quest (the quest the player is on)
            apis["/verified/quest/refresh"] = param => QuestReply();
            // {}: one open ticket opens the ticket quest, which becomes the player's quest
            apis["/verified/quest/open_ticket/use"] = param =>
            {
                if (OpenTickets <= 0)
                    throw new ApiError((int)NetworkSCWebError.ShortageValue, "開放チケットがありません");
                OpenTickets--;
                CurrentQuest = TicketQuest;
                CurrentQuest.LimitUnixtime = (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds() + TicketOpenSeconds;
                return QuestReply();
            };
            // {item_type, chapter_id, quest_no, play_type} -> continue_result (the real money paid)
            apis["/verified/quest/continue"] = param =>
            {
                Continues.Add(new[] { (int)param["item_type"], (int)param["chapter_id"], (int)param["quest_no"], (int)param["play_type"] });
                int fromFree = Math.Min(RealMoneyFree, ContinueCost);
                RealMoneyFree -= fromFree;
                RealMoneyPaid -= ContinueCost - fromFree;
                var money = Object();
                money["value"] = RealMoneyPaid + RealMoneyFree;
                money["paid_value"] = RealMoneyPaid;
                money["free_value"] = RealMoneyFree;
                var result = Object();
                result["type"] = 1;
                result["value"] = ContinueCost;
                result["params"] = Object();
                result["params"]["user_real_money"] = money;
                var data = Object();
                data["continue_result"] = result;
                return data;
            };

            // {to_trn_user_id, to_trn_user_raid_id, full_power_flg, friend_trn_user_id, use_supply_flg}
            apis["/verified/raid/attack"] = param =>
            {
                var attack = new RaidAttackState
                {
                    ToTrnUserId = (int)param["to_trn_user_id"],
                    ToTrnUserRaidId = param["to_trn_user_raid_id"].IsLong ? (long)param["to_trn_user_raid_id"] : (int)param["to_trn_user_raid_id"],
                    FullPowerFlg = (int)param["full_power_flg"],
                    FriendTrnUserId = (int)param["friend_trn_user_id"],
                    UseSupplyFlg = (int)param["use_supply_flg"],
                };
                var raid = Raids.FirstOrDefault(r => r.TrnUserId == attack.ToTrnUserId && r.TrnUserRaidId == attack.ToTrnUserRaidId);
                if (raid == null)
                    throw new ApiError((int)NetworkSCWebError.WebError, "レイドが見つかりません");
                raid.TotalAttackCount++;
                RaidAttacks.Add(attack);
                // The attack spends the event stamina: one point, or all of it at full power.
                ActionPoints["2"].Value -= attack.FullPowerFlg == 1 ? ActionPoints["2"].Value : 1;
                ActionPoints["2"].LastUpdateUnixtime = (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds();
                return Object();
            };
            // {} -> user_raid: help asked of one player, of everyone (public and friends), or of friends
            apis["/verified/raid/help/send"] = param => RaidHelp(true, false);
            apis["/verified/raid/help/all/send"] = param => RaidHelp(true, true);
            apis["/verified/raid/help/friend/send"] = param => RaidHelp(false, true);

            // {trn_host_user_id} -> access_point
            apis["/verified/photon/access_point/get"] = param =>
            {
                string point;
                if (!PhotonAccessPoints.TryGetValue((int)param["trn_host_user_id"], out point))
                    point = PhotonDefaultAccessPoint;
                var data = Object();
                data["access_point"] = point;
                return data;
            };
        }

        JsonData UserProgress()
        {
            var sets = Object();
            foreach (var set in ProgressFlags)
            {
                sets[set.Key.ToString()] = Object();
                sets[set.Key.ToString()]["flag"] = ArrayOf(set.Value.Select(flag => (JsonData)flag));
            }
            var data = Object();
            data["user_progress"] = sets;
            return data;
        }

        JsonData QuestReply()
        {
            var quest = CurrentQuest;
            var userQuest = Object();
            userQuest["mst_chapter_id"] = quest.ChapterId;
            userQuest["quest_no"] = quest.QuestNo;
            userQuest["team_id"] = quest.TeamId;
            userQuest["helper_user_id"] = quest.HelperUserId;

            var chapter = Object();
            chapter["chapter_type"] = quest.ChapterType;
            chapter["mst_chapter_id"] = quest.ChapterId;
            chapter["name"] = quest.ChapterName;
            chapter["level"] = quest.Level;
            chapter["limit_unixtime"] = quest.LimitUnixtime;
            userQuest["chapter"] = chapter;

            var detail = Object();
            detail["mst_chapter_id"] = quest.ChapterId;
            detail["quest_no"] = quest.QuestNo;
            detail["name"] = quest.Name;
            detail["step_max"] = quest.Steps.Count;
            detail["cost"] = quest.Cost;
            detail["single_mst_quiz_weight_id"] = quest.SingleQuizWeightId;
            detail["multi_mst_quiz_weight_id"] = quest.MultiQuizWeightId;
            userQuest["quest"] = detail;

            var steps = Object();
            for (int i = 0; i < quest.Steps.Count; i++)
            {
                var step = Object();
                step["progress"] = i + 1;
                step["type"] = quest.Steps[i].Type;
                step["reward"] = quest.Steps[i].Reward;
                step["reward_rare"] = Object();
                if (quest.Steps[i].EnemyIds.Count > 0)
                {
                    step["enemies"] = Object();
                    for (int e = 0; e < quest.Steps[i].EnemyIds.Count; e++)
                    {
                        step["enemies"][(e + 1).ToString()] = Object();
                        step["enemies"][(e + 1).ToString()]["mst_enemy_id"] = quest.Steps[i].EnemyIds[e];
                    }
                }
                steps[(i + 1).ToString()] = step;
            }
            userQuest["step_results"] = steps;

            var level = Object();
            level["level"] = PlayerLevel;
            level["current_exp"] = PlayerCurrentExp;
            level["next_exp"] = PlayerNextExp;
            level["percent"] = PlayerNextExp > 0 ? PlayerCurrentExp * 100 / PlayerNextExp : 100;
            userQuest["user_level"] = level;

            var point = ActionPoints[quest.ActionPointId];
            var userPoint = Object();
            userPoint["action_point"] = Object();
            userPoint["action_point"]["mst_action_point_id"] = point.Id;
            userPoint["action_point"]["name"] = point.Name;
            userPoint["action_point"]["unit"] = point.Unit;
            userPoint["value"] = point.Value;
            userPoint["value_max"] = point.ValueMax;
            userPoint["seconds_per_point"] = point.SecondsPerPoint;
            userPoint["last_update_unixtime"] = point.LastUpdateUnixtime;
            userQuest["user_action_point"] = userPoint;

            var data = Object();
            data["user_booster_quest_enable_ids"] = ArrayOf(BoosterQuestEnableIds.Select(id => (JsonData)id));
            data["user_quest"] = userQuest;
            return data;
        }

        // The help request goes out on the channels asked; each can be used once per raid.
        JsonData RaidHelp(bool publicHelp, bool friendHelp)
        {
            var raid = Raids.LastOrDefault(r => r.TrnUserId == UserId);
            if (raid == null)
                throw new ApiError((int)NetworkSCWebError.WebError, "レイドが見つかりません");
            if (publicHelp)
                raid.HelpPublicEnableFlg = 0;
            if (friendHelp)
                raid.HelpFriendEnableFlg = 0;
            var data = Object();
            data["user_raid"] = RaidJson(raid);
            return data;
        }

        JsonData RaidJson(RaidState raid)
        {
            var json = Object();
            json["trn_user_id"] = raid.TrnUserId;
            json["trn_user_raid_id"] = raid.TrnUserRaidId;
            json["mst_chapter_id"] = raid.MstChapterId;
            json["quest_no"] = raid.QuestNo;
            json["start_unixtime"] = raid.StartUnixtime;
            json["limit_unixtime"] = raid.LimitUnixtime;
            json["life"] = raid.Life;
            json["total_attack_count"] = raid.TotalAttackCount;
            json["help_friend_enable_flg"] = raid.HelpFriendEnableFlg;
            json["help_public_enable_flg"] = raid.HelpPublicEnableFlg;
            json["raid"] = Object();
            json["raid"]["mst_raid_id"] = raid.MstRaidId;
            json["raid"]["name"] = raid.Name;
            json["raid_level"] = Object();
            json["raid_level"]["raid_level"] = raid.RaidLevel;
            json["raid_level"]["life"] = raid.RaidLife;
            json["raid_level"]["power"] = raid.Power;
            json["raid_level"]["mst_enemy_id"] = raid.MstEnemyId;
            return json;
        }
    }
}
