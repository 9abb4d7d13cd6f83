// Part of the game server stand-in: the shop, the ranking rewards, the name set and the quiz
// download, with the state they keep (the catalogue and purchase counts, the reward tables per
// ranking, the player's name, the question bank per quiz weight).
using System;
using System.Collections.Generic;
using System.Linq;
using Circle.Common.SCWeb;
using Circle.Data;
using LitJson;

namespace GameServer
{
    public partial class Server
    {
        /// <summary>A reward or a price: real money (type 1, free coins when given) or in-game money (type 2).</summary>
        public class Gettable
        {
            public int Type;
            public int Value;
            public Gettable(CollectionRewardTypeType type, int value) { Type = (int)type; Value = value; }
        }

        public class Commodity
        {
            public string Name = "";
            public string Comment = "";
            public int CommodityType;
            public int Stock;
            public int RestockType;
            public long StartUnixtime;
            public long EndUnixtime;
            public Gettable Payable;
            public List<Gettable> Gettables = new List<Gettable>();
        }

        public class RankTier
        {
            public int Rank;
            public int ColorType;
            public int NextScore;
            public List<Gettable> Gettables = new List<Gettable>();
        }

        public class ScoreTier
        {
            public int Score;
            public List<Gettable> Gettables = new List<Gettable>();
        }

        public class RankingRewardTable
        {
            public string Date = "";
            public int Unixtime;
            public List<RankTier> RankEq = new List<RankTier>();
            public List<RankTier> RankLe = new List<RankTier>();
            public List<ScoreTier> Scores = new List<ScoreTier>();
        }

        public class QuizEntry
        {
            public int Id;
            public int Genre;
            public int Subgenre;
            public int Style;
            public string Tag = "";
            public int Star;
            public string Sentence = "";
            public string[] Answers = new string[0];
            public int AnswerRate;
        }

        /// <summary>The player's display name.</summary>
        public string UserName = "プレイヤー";

        /// <summary>The shop's catalogue by mst_commodity_id, and how many times each was bought.</summary>
        public readonly Dictionary<int, Commodity> Commodities = new Dictionary<int, Commodity>
        {
            [101] = new Commodity { Name = "ジェム10個", CommodityType = 1, Stock = 5, Payable = new Gettable(CollectionRewardTypeType.GameMoney, 1000), Gettables = { new Gettable(CollectionRewardTypeType.RealMoney, 10) } },
            [102] = new Commodity { Name = "遊玉5000個", CommodityType = 1, Stock = 3, Payable = new Gettable(CollectionRewardTypeType.RealMoney, 30), Gettables = { new Gettable(CollectionRewardTypeType.GameMoney, 5000) } },
        };
        public readonly Dictionary<int, int> CommodityCounts = new Dictionary<int, int>();

        /// <summary>The error code of a purchase refused because the stock is used up.</summary>
        public const int SoldOut = 1002;

        /// <summary>Reward tables by mst_ranking_id.</summary>
        public readonly Dictionary<int, RankingRewardTable> RankingRewards = new Dictionary<int, RankingRewardTable>
        {
            [1] = new RankingRewardTable
            {
                Date = "2024-06-01",
                Unixtime = 1717200000,
                RankEq = { new RankTier { Rank = 1, ColorType = 1, Gettables = { new Gettable(CollectionRewardTypeType.RealMoney, 100) } } },
                RankLe = { new RankTier { Rank = 100, ColorType = 2, NextScore = 5000, Gettables = { new Gettable(CollectionRewardTypeType.GameMoney, 3000) } } },
                Scores = { new ScoreTier { Score = 10000, Gettables = { new Gettable(CollectionRewardTypeType.RealMoney, 5), new Gettable(CollectionRewardTypeType.GameMoney, 500) } } },
            },
        };

        /// <summary>Questions by mst_quiz_weight_id.</summary>
        public readonly Dictionary<int, List<QuizEntry>> QuizBank = new Dictionary<int, List<QuizEntry>>
        {
            [1] = new List<QuizEntry>
            {
                new QuizEntry { Id = 1, Genre = 1, Subgenre = 1, Style = 1, Star = 1, Tag = "地理", Sentence = "日本の首都は？", Answers = new[] { "東京", "大阪", "京都", "名古屋" }, AnswerRate = 92 },
                new QuizEntry { Id = 2, Genre = 2, Subgenre = 3, Style = 1, Star = 2, Sentence = "1+1は？", Answers = new[] { "2", "1", "3", "11" }, AnswerRate = 99 },
                new QuizEntry { Id = 3, Genre = 1, Subgenre = 2, Style = 2, Star = 3, Tag = "歴史", Sentence = "鎌倉幕府を開いたのは？", Answers = new[] { "源頼朝", "足利尊氏", "徳川家康", "織田信長" }, AnswerRate = 64 },
            },
            // 最初のクエストの単独バトル: 四択、数字(正解を順に)、○×、入力の各形式
            [101] = new List<QuizEntry>
            {
                new QuizEntry { Id = 11, Genre = 1, Subgenre = 1, Style = 1, Star = 1, Sentence = "日本の首都は？", Answers = new[] { "東京", "大阪", "京都", "名古屋" }, AnswerRate = 92 },
                new QuizEntry { Id = 12, Genre = 2, Subgenre = 1, Style = 2, Star = 2, Sentence = "小さい順に選べ", Answers = new[] { "1", "2", "3", "4", "5", "6", "", "" }, AnswerRate = 70 },
                new QuizEntry { Id = 13, Genre = 3, Subgenre = 1, Style = 3, Star = 1, Sentence = "クジラは魚である", Answers = new[] { "×" }, AnswerRate = 81 },
                new QuizEntry { Id = 14, Genre = 4, Subgenre = 1, Style = 4, Star = 3, Sentence = "日本の国花は？(カタカナ)", Answers = new[] { "サクラ", "キク", "カナ", "桜" }, AnswerRate = 55 },
            },
        };

        /// <summary>Raw JSON values appended to every quiz_list as they are (to send entries the client must drop).</summary>
        public readonly List<string> ExtraQuizEntries = new List<string>();

        void AddShopApis()
        {
            apis["/verified/register/name/set"] = param =>
            {
                int now = (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds();
                if (LimitChangeNameUnixtime > now)
                    throw new ApiError(NameChangeLimited, "名前は変更してから一定の期間は変更できません");
                UserName = (string)param["name"];
                LimitChangeNameUnixtime = now + NameChangeIntervalSeconds;
                return Object();
            };
            apis["/verified/ranking/reward/get"] = param => RankingRewardGet((int)param["mst_ranking_id"]);
            apis["/verified/shop/commodity/buy"] = param => ShopBuy((int)param["mst_commodity_id"]);
            apis["/verified/quest/quiz/get"] = param => QuizGet((int)param["mst_quiz_weight_id"], (int)param["is_multi_flg"]);
        }

        JsonData RankingRewardGet(int rankingId)
        {
            var data = Object();
            data["rank_reward_list"] = Object();
            data["score_reward_list"] = ArrayOf();
            data["total_around_list"] = TotalAroundList();
            RankingRewardTable table;
            if (!RankingRewards.TryGetValue(rankingId, out table))
                return data;
            var date = Object();
            date["ranking_unixtime"] = table.Unixtime;
            date["rank_eq"] = ArrayOf(table.RankEq.Select(RankTierJson));
            date["rank_le"] = ArrayOf(table.RankLe.Select(RankTierJson));
            data["rank_reward_list"][table.Date] = date;
            data["score_reward_list"] = ArrayOf(table.Scores.Select(score =>
            {
                var entry = Object();
                entry["score"] = score.Score;
                entry["gettables"] = ArrayOf(score.Gettables.Select(GettableJson));
                return entry;
            }));
            return data;
        }

        JsonData RankTierJson(RankTier tier)
        {
            var entry = Object();
            entry["rank"] = tier.Rank;
            entry["color_type"] = tier.ColorType;
            entry["next_score"] = tier.NextScore;
            entry["gettables"] = ArrayOf(tier.Gettables.Select(GettableJson));
            return entry;
        }

        // 購入: 在庫が残っていれば代価を払い（課金通貨は無償分から）、品物を受け取り、残高と購入回数を返す
        JsonData ShopBuy(int commodityId)
        {
            var commodity = Known(Commodities, commodityId);
            int count;
            CommodityCounts.TryGetValue(commodityId, out count);
            if (count >= commodity.Stock)
                throw new ApiError(SoldOut, "在庫がありません");
            var price = commodity.Payable;
            if (price.Type == (int)CollectionRewardTypeType.RealMoney)
            {
                if (RealMoneyPaid + RealMoneyFree < price.Value)
                    throw new ApiError((int)NetworkSCWebError.ShortageValue, "ジェムが足りません");
                int fromFree = Math.Min(RealMoneyFree, price.Value);
                RealMoneyFree -= fromFree;
                RealMoneyPaid -= price.Value - fromFree;
            }
            else
            {
                if (GameMoney < price.Value)
                    throw new ApiError((int)NetworkSCWebError.ShortageValue, "遊玉が足りません");
                GameMoney -= price.Value;
            }
            var results = new List<JsonData>();
            foreach (var gettable in commodity.Gettables)
            {
                if (gettable.Type == (int)CollectionRewardTypeType.RealMoney)
                    RealMoneyFree += gettable.Value;
                else
                    GameMoney += gettable.Value;
                results.Add(GetResultJson(gettable));
            }
            CommodityCounts[commodityId] = count + 1;

            var data = Object();
            data["user_money_list"] = Object();
            data["user_money_list"]["hasCoins"] = RealMoneyPaid + RealMoneyFree;
            data["user_money_list"]["hasPaidCoins"] = RealMoneyPaid;
            data["user_money_list"]["hasFreeCoins"] = RealMoneyFree;
            data["commodity_buy_result"] = Object();
            data["commodity_buy_result"]["get_results"] = ArrayOf(results);
            data["commodity"] = CommodityJson(commodityId, commodity);
            data["user_commodity_count_list"] = Object();
            long now = GameData.GetUnixtimeNow();
            foreach (var bought in CommodityCounts)
            {
                var entry = Object();
                entry["current_count"] = bought.Value;
                entry["last_update_unixtime"] = now;
                data["user_commodity_count_list"][bought.Key.ToString()] = entry;
            }
            return data;
        }

        JsonData CommodityJson(int id, Commodity commodity)
        {
            var json = Object();
            json["mst_commodity_id"] = id;
            json["commodity_type"] = commodity.CommodityType;
            json["name"] = commodity.Name;
            json["comment"] = commodity.Comment;
            json["stock"] = commodity.Stock;
            json["restock_type"] = commodity.RestockType;
            json["start_unixtime"] = commodity.StartUnixtime;
            json["end_unixtime"] = commodity.EndUnixtime;
            json["payable"] = GettableJson(commodity.Payable);
            // このスタンドインの値段はひとつだけ
            json["regular_payable"] = GettableJson(commodity.Payable);
            json["gettables"] = Object();
            for (int i = 0; i < commodity.Gettables.Count; i++)
                json["gettables"][(i + 1).ToString()] = GettableJson(commodity.Gettables[i]);
            return json;
        }

        // 報酬・代価の説明（CopyJsonToReward の形）
        static JsonData GettableJson(Gettable gettable)
        {
            var json = Object();
            json["type"] = gettable.Type;
            json["value"] = gettable.Value;
            json["params"] = Object();
            if (gettable.Type == (int)CollectionRewardTypeType.RealMoney)
            {
                var money = Object();
                money["value"] = gettable.Value;
                money["name"] = "ジェム";
                money["unit"] = "個";
                json["params"]["real_money"] = money;
            }
            else
                json["params"]["game_money"] = GameMoneyJson();
            return json;
        }

        // 受け取った報酬: 受け取った後の残高を添える
        JsonData GetResultJson(Gettable gettable)
        {
            var json = Object();
            json["type"] = gettable.Type;
            json["value"] = gettable.Value;
            json["params"] = Object();
            if (gettable.Type == (int)CollectionRewardTypeType.RealMoney)
            {
                var money = Object();
                money["value"] = RealMoneyPaid + RealMoneyFree;
                money["paid_value"] = RealMoneyPaid;
                money["free_value"] = RealMoneyFree;
                money["name"] = "ジェム";
                money["unit"] = "個";
                json["params"]["user_real_money"] = money;
            }
            else
            {
                var money = Object();
                money["value"] = GameMoney;
                money["game_money"] = GameMoneyJson();
                json["params"]["user_game_money"] = money;
            }
            return json;
        }

        static JsonData GameMoneyJson()
        {
            var json = Object();
            json["mst_game_money_id"] = 5;
            json["name"] = "遊玉";
            json["unit"] = "個";
            json["comment"] = "";
            return json;
        }

        // クイズ: 単出は10問、複数は5問まで、その重みの問題から返す
        JsonData QuizGet(int weightId, int multiFlag)
        {
            List<QuizEntry> bank;
            if (!QuizBank.TryGetValue(weightId, out bank))
                bank = new List<QuizEntry>();
            var list = bank.Take(multiFlag == 1 ? 5 : 10).Select(quiz =>
            {
                var json = Object();
                json["quiz_id"] = quiz.Id;
                json["quiz_genre"] = quiz.Genre;
                json["quiz_subgenre"] = quiz.Subgenre;
                json["quiz_style"] = quiz.Style;
                json["quiz_tag"] = quiz.Tag;
                json["quiz_star"] = quiz.Star;
                json["quiz_sentence"] = quiz.Sentence;
                json["quiz_anser"] = ArrayOf(quiz.Answers.Select(answer => new JsonData(answer)));
                json["quiz_answer_rate"] = quiz.AnswerRate;
                return json;
            });
            var data = Object();
            data["quiz_list"] = ArrayOf(list.Concat(ExtraQuizEntries.Select(JsonMapper.ToObject)));
            return data;
        }
    }
}
