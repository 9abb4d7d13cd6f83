// Part of the game server stand-in: the events (weekly, A, B, C) with their chapters and the normal quests' chapters, the raid and
// help list, the event ranking and score rewards, the event A exchange shop, and the refreshes of
// the shop, supplies and money, answered from the player state below.
using System;
using System.Collections.Generic;
using System.Linq;
using Circle.Data;
using LitJson;

namespace GameServer
{
    /// <summary>A quest of an event chapter, as the map shows it.</summary>
    public class EventQuestState
    {
        public int QuestNo;
        public string Name;
        public int Cost;
        public int BgId = 1;
        public int OnMapNpcId;
        public Server.Gettable Gettable;
        public List<Server.Gettable> Rewards = new List<Server.Gettable>();
        public List<Server.Gettable> SubmissionRewards = new List<Server.Gettable>();
        /// <summary>Three sub-quests: type and clear flag.</summary>
        public int[][] Submissions = { new[] { 1, 0 }, new[] { 2, 0 }, new[] { 3, 0 } };
    }

    public class EventChapterState
    {
        public int ChapterId;
        public string Name;
        public string AreaId = "";
        public string BannerUrl = "";
        public List<EventQuestState> Quests = new List<EventQuestState>();
    }

    public partial class Server
    {
        /// <summary>Today's weekly code and the events on now.</summary>
        public string WeekChapterType = "02";
        public readonly List<EventChapterState> WeekChapters = new List<EventChapterState>
        {
            new EventChapterState { ChapterId = 1020001, Name = "水の曜日ダンジョン 初級", Quests = { new EventQuestState { QuestNo = 1, Name = "水の洞窟", Cost = 10 } } },
            new EventChapterState { ChapterId = 1020002, Name = "水の曜日ダンジョン 上級", Quests = { new EventQuestState { QuestNo = 1, Name = "深い水の洞窟", Cost = 20 } } },
            new EventChapterState { ChapterId = 1030001, Name = "森の曜日ダンジョン", Quests = { new EventQuestState { QuestNo = 1, Name = "森の小道", Cost = 10 } } },
        };
        /// <summary>The normal quests' chapters opened so far, with their areas.</summary>
        public readonly List<EventChapterState> Chapters = new List<EventChapterState> { new EventChapterState { ChapterId = 1, AreaId = "1", Name = "はじまりの森" } };
        public readonly List<EventChapterState> EventAChapters = new List<EventChapterState> { new EventChapterState { ChapterId = 501, Name = "星の迷宮" } };
        public readonly List<EventChapterState> EventBChapters = new List<EventChapterState>
        {
            new EventChapterState { ChapterId = 601, Name = "月の試練", Quests = { new EventQuestState { QuestNo = 1, Name = "月の試練 その1", Cost = 8,
                Rewards = { new Gettable(CollectionRewardTypeType.RealMoney, 5) }, SubmissionRewards = { new Gettable(CollectionRewardTypeType.GameMoney, 2000) },
                Submissions = new[] { new[] { 1, 1 }, new[] { 2, 0 }, new[] { 3, 1 } } } } },
            new EventChapterState { ChapterId = 602, Name = "星の試練", Quests = { new EventQuestState { QuestNo = 1, Name = "星の試練 その1", Cost = 10, Rewards = { new Gettable(CollectionRewardTypeType.RealMoney, 10) } } } },
        };
        public readonly List<EventChapterState> EventCChapters = new List<EventChapterState>
        {
            new EventChapterState { ChapterId = 701, Name = "炎の魔神討伐", Quests = { new EventQuestState { QuestNo = 1, Name = "魔神の祭壇", Cost = 1 } } },
            new EventChapterState { ChapterId = 702, Name = "氷の魔神討伐", Quests = { new EventQuestState { QuestNo = 1, Name = "氷の祭壇", Cost = 1 } } },
        };

        /// <summary>Event A: the stage the player is on and the number of stages.</summary>
        public int EventAStage = 1;
        public int EventAStageCount = 10;

        /// <summary>The event score (the third ranking) and its rewards.</summary>
        public int EventScore = 320;
        public readonly List<ScoreTier> EventAScoreRewards = new List<ScoreTier>
        {
            new ScoreTier { Score = 500, Gettables = { new Gettable(CollectionRewardTypeType.RealMoney, 10), new Gettable(CollectionRewardTypeType.GameMoney, 1000) } },
            new ScoreTier { Score = 1000, Gettables = { new Gettable(CollectionRewardTypeType.GameMoney, 3000) } },
        };

        /// <summary>The event A exchange: commodity ids (in Commodities) on sale there.</summary>
        public readonly List<int> ExchangeIds = new List<int> { 201, 202 };

        /// <summary>Supplies held: mst_supply_id -> (name, count).</summary>
        public readonly SortedDictionary<int, KeyValuePair<string, int>> Supplies = new SortedDictionary<int, KeyValuePair<string, int>>
        {
            [2] = new KeyValuePair<string, int>("討伐スタミナ回復薬[全回復]", 0),
            [20] = new KeyValuePair<string, int>("討伐スタミナ回復薬[1回復]", 3),
        };

        /// <summary>Help asked of this player: user ids whose raids are listed (their raids are in Raids).</summary>
        public readonly List<int> HelpFrom = new List<int> { 2000 };

        void AddEventApis()
        {
            Commodities[201] = new Commodity { Name = "ジェム5個", CommodityType = 3, Stock = 2, Payable = new Gettable(CollectionRewardTypeType.GameMoney, 3000), Gettables = { new Gettable(CollectionRewardTypeType.RealMoney, 5) } };
            Commodities[202] = new Commodity { Name = "ジェム20個", CommodityType = 3, Stock = 1, Payable = new Gettable(CollectionRewardTypeType.GameMoney, 4000), Gettables = { new Gettable(CollectionRewardTypeType.RealMoney, 20) } };
            int now = (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            Raids.Add(new RaidState { TrnUserId = UserId, TrnUserRaidId = 1, MstChapterId = 701, QuestNo = 1, StartUnixtime = now, LimitUnixtime = now + 3600, Life = 1000, RaidLife = 1000, Name = "炎の魔神" });
            Raids.Add(new RaidState { TrnUserId = 2000, TrnUserRaidId = 7, MstChapterId = 702, QuestNo = 1, StartUnixtime = now, LimitUnixtime = now + 3600, Life = 800, RaidLife = 1200, Name = "氷の魔神" });

            // {} -> commodity_list, event_a_exchange_list, user_commodity_count_list (every commodity)
            apis["/verified/shop/refresh"] = param =>
            {
                var data = Object();
                data["commodity_list"] = ArrayOf(Commodities.Where(c => !ExchangeIds.Contains(c.Key)).Select(c => CommodityJson(c.Key, c.Value)));
                data["event_a_exchange_list"] = ArrayOf(ExchangeIds.Select(id => CommodityJson(id, Commodities[id])));
                data["user_commodity_count_list"] = Object();
                foreach (var id in Commodities.Keys)
                {
                    int count;
                    CommodityCounts.TryGetValue(id, out count);
                    data["user_commodity_count_list"][id.ToString()] = Object();
                    data["user_commodity_count_list"][id.ToString()]["current_count"] = count;
                }
                return data;
            };
            // {} -> user_supply_list [{supply{mst_supply_id,name}, value}]
            apis["/verified/supply/refresh"] = param =>
            {
                var data = Object();
                data["user_supply_list"] = ArrayOf(Supplies.Select(s =>
                {
                    var json = Object();
                    json["supply"] = Object();
                    json["supply"]["mst_supply_id"] = s.Key;
                    json["supply"]["name"] = s.Value.Key;
                    json["value"] = s.Value.Value;
                    return json;
                }));
                return data;
            };
            // {} -> user_money_list, user_game_money_list [{game_money, value}]
            apis["/verified/money/refresh"] = param =>
            {
                var data = Object();
                data["user_money_list"] = Object();
                data["user_money_list"]["hasCoins"] = RealMoneyPaid + RealMoneyFree;
                data["user_money_list"]["hasPaidCoins"] = RealMoneyPaid;
                data["user_money_list"]["hasFreeCoins"] = RealMoneyFree;
                var money = Object();
                money["game_money"] = GameMoneyJson();
                money["value"] = GameMoney;
                data["user_game_money_list"] = ArrayOf(money);
                foreach (var material in Materials)
                    data["user_game_money_list"].Add(UserGameMoney(material.Key, "共鳴素材", material.Value));
                return data;
            };
            // {} -> the events on now, the player's raid and the help asked of the player, rankings, staminas
            apis["/verified/event/refresh"] = param => EventReply();
        }

        JsonData EventReply()
        {
            var data = Object();
            data["trn_user_id"] = UserId;
            data["week_chapter_type"] = WeekChapterType;
            data["week_chapter_list"] = ArrayOf(WeekChapters.Select(ChapterJson));
            var eventA = EventAChapters.Select(chapter => new EventChapterState
            {
                ChapterId = chapter.ChapterId, Name = chapter.Name, BannerUrl = chapter.BannerUrl,
                Quests = Enumerable.Range(EventAStage, EventAStageCount - EventAStage + 1).Select(no => new EventQuestState
                {
                    QuestNo = no, Name = chapter.Name + " STAGE " + no, Cost = 5 + no, OnMapNpcId = no == EventAStage + 1 ? 1 : 0,
                    Gettable = no % 2 == 0 ? new Gettable(CollectionRewardTypeType.GameMoney, 100 * no) : null,
                }).ToList(),
            });
            data["event_a_chapter_list"] = ArrayOf(eventA.Select(ChapterJson));
            data["event_b_chapter_list"] = ArrayOf(EventBChapters.Select(ChapterJson));
            data["event_c_chapter_list"] = ArrayOf(EventCChapters.Select(ChapterJson));
            data["chapter_list"] = ArrayOf(Chapters.Select(ChapterJson));
            var own = Raids.LastOrDefault(r => r.TrnUserId == UserId);
            if (own != null)
                data["user_raid"] = RaidJson(own);
            data["raid_help_list"] = ArrayOf(Raids.Where(r => HelpFrom.Contains(r.TrnUserId)).Select((raid, i) =>
            {
                var help = Object();
                help["order_no"] = i + 1;
                help["from_trn_user_id"] = raid.TrnUserId;
                help["friend_flg"] = 1;
                help["user_raid"] = RaidJson(raid);
                return help;
            }));
            data["enable_ranking_list"] = ArrayOf(new[] { 0, 0, EventScore }.Select((score, i) =>
            {
                var ranking = Object();
                ranking["mst_ranking_id"] = i + 1;
                ranking["name"] = i == 2 ? "イベントスコア" : "ランキング" + (i + 1);
                ranking["total_score"] = score;
                return ranking;
            }));
            data["event_a_score_reward_list"] = ArrayOf(EventAScoreRewards.Select(tier =>
            {
                var entry = Object();
                entry["score"] = tier.Score;
                entry["gettables"] = ArrayOf(tier.Gettables.Select(GettableJson));
                return entry;
            }));
            data["user_action_point_list"] = ArrayOf(ActionPoints.Values.Select(point =>
            {
                var json = Object();
                json["action_point"] = Object();
                json["action_point"]["mst_action_point_id"] = point.Id;
                json["action_point"]["name"] = point.Name;
                json["value"] = point.Value;
                json["value_max"] = point.ValueMax;
                json["seconds_per_point"] = point.SecondsPerPoint;
                json["last_update_unixtime"] = point.LastUpdateUnixtime;
                return json;
            }));
            return data;
        }

        JsonData ChapterJson(EventChapterState chapter)
        {
            var json = Object();
            json["mst_chapter_id"] = chapter.ChapterId;
            json["name"] = chapter.Name;
            json["area_id"] = chapter.AreaId;
            var banner = Object();
            banner["type"] = 1;
            banner["image_url"] = chapter.BannerUrl;
            json["event_banner_list"] = chapter.BannerUrl == "" ? ArrayOf() : ArrayOf(banner);
            json["quest"] = ArrayOf(chapter.Quests.Select(quest =>
            {
                var q = Object();
                q["mst_chapter_id"] = chapter.ChapterId;
                q["quest_no"] = quest.QuestNo;
                q["name"] = quest.Name;
                q["cost"] = quest.Cost;
                q["bg_id"] = quest.BgId;
                q["on_map_npc_id"] = quest.OnMapNpcId;
                q["gettable"] = quest.Gettable == null ? NoReward() : GettableJson(quest.Gettable);
                q["reward_list"] = ArrayOf(quest.Rewards.Select(GettableJson));
                q["submission_reward_list"] = ArrayOf(quest.SubmissionRewards.Select(GettableJson));
                q["submission"] = ArrayOf(quest.Submissions.Select(s =>
                {
                    var sub = Object();
                    sub["submission_type"] = s[0];
                    sub["clear_flag"] = s[1];
                    return sub;
                }));
                return q;
            }));
            return json;
        }

        static JsonData NoReward()
        {
            var json = Object();
            json["type"] = 0;
            return json;
        }
    }
}
