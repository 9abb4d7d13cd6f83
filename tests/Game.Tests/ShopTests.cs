/*
 * Calls the shop, ranking, name and quiz commands through Manager against the Online base's server
 * object. Each call's ErrorCode is asserted before any state is read. The tests then check
 * GameData on the client and the server's balances or stored values. Gems are split into paid and
 * free amounts, and the purchase tests check how each is drawn down.
 */
using System.Linq;
using Circle.Common.SCWeb;
using Circle.Data;
using Xunit;

namespace Game.Tests
{
    public class ShopTests : Online
    {
        /// <summary>
        /// Read through GameManager.Instance on each access, so it always reflects the current
        /// GameData.
        /// </summary>
        static GameData Data { get { return GameManager.Instance.GameData; } }

        [Fact]
        public void RankingRewardsLandInGameData()
        {
            Assert.Equal(NetworkSCWebError.NoError, Send(cb => Manager.RankingRewardGet(1, cb)).ErrorCode);

            Assert.Equal("2024-06-01", Data.rankRewardDate);
            Assert.Equal(1717200000, Data.rankRewardUnixtime);
            // Assert.Single fails unless there is exactly one entry, and returns that entry for
            // the checks that follow.
            var first = Assert.Single(Data.rankRewardList);
            Assert.Equal(new[] { 1, 1, 0 }, new[] { first.rank, first.colorType, first.nextScore });
            Assert.Equal(100, Assert.Single(first.rewards).realMoneyValue);
            var top100 = Assert.Single(Data.rankRewardLessList);
            Assert.Equal(new[] { 100, 2, 5000 }, new[] { top100.rank, top100.colorType, top100.nextScore });
            Assert.Equal("遊玉", Assert.Single(top100.rewards).gameMoney.name);
            var score = Assert.Single(Data.scoreRewardList);
            Assert.Equal(10000, score.score);
            Assert.Equal(new[] { 5, 500 }, score.rewards.Select(reward => reward.rewardValue));
        }

        [Fact]
        public void BuyingPaysGetsAndCounts()
        {
            server.RealMoneyPaid = 100;
            server.RealMoneyFree = 50;
            server.GameMoney = 1000;
            // The client list starts with a nameless 102 before 101. The purchase re-sorts it by
            // id and gives 102 the server's name and price.
            Data.commodityList.Add(new ComcommodityList { id = 102, name = "古い" });
            Data.commodityList.Add(new ComcommodityList { id = 101 });

            Assert.Equal(NetworkSCWebError.NoError, Send(cb => Manager.ShopBuy(102, cb)).ErrorCode);

            // 30 gems, the free ones first; 5000 遊玉 got
            Assert.Equal(new[] { 120, 100, 20 }, new[] { Data.realMoneyValue, Data.realMoneyPaid, Data.realMoneyFree });
            // 1000 遊玉 plus the 5000 bought gives 6000.
            Assert.Equal(6000, Assert.Single(Data.shopGetResultList).gameMoney.currentValue);
            Assert.Equal(new[] { 101, 102 }, Data.commodityList.Select(commodity => commodity.id));
            Assert.Equal("遊玉5000個", Data.commodityList[1].name);
            Assert.Equal(30, Data.commodityList[1].payable.rewardValue);
            Assert.Equal(1, Data.shopCommodityCountList[102].currentCount);

            Assert.Equal(NetworkSCWebError.NoError, Send(cb => Manager.ShopBuy(102, cb)).ErrorCode);
            // The second buy uses the last 20 free gems and 10 paid: paid 100 → 90, free 0, total
            // 90.
            Assert.Equal(new[] { 90, 90, 0 }, new[] { Data.realMoneyValue, Data.realMoneyPaid, Data.realMoneyFree });
            Assert.Equal(2, Data.shopCommodityCountList[102].currentCount);
        }

        [Fact]
        public void BuyingWithoutEnoughMoneyIsAShortageThatLeavesAllAsItWas()
        {
            server.RealMoneyPaid = 19;
            server.RealMoneyFree = 0;
            // 101 is bought first so there is an earlier result list to compare against.
            Assert.Equal(NetworkSCWebError.NoError, Send(cb => Manager.ShopBuy(101, cb)).ErrorCode);
            var bought = Data.shopGetResultList;

            Assert.Equal(NetworkSCWebError.ShortageValue, Send(cb => Manager.ShopBuy(102, cb)).ErrorCode);
            // After buying 101 there are 19 paid and 10 free, 29 in all, which is below the 30
            // that 102 costs. ShortageValue comes back, and the client balances stay as they were.
            Assert.Equal(new[] { 29, 19, 10 }, new[] { Data.realMoneyValue, Data.realMoneyPaid, Data.realMoneyFree });
            // Assert.Same checks that a refused buy does not replace the result list object.
            Assert.Same(bought, Data.shopGetResultList);
            Assert.Equal(new[] { 101 }, Data.commodityList.Select(commodity => commodity.id));
            Assert.Equal(1, Data.shopCommodityCountList[101].currentCount);
            // The server's balances match the client's, so nothing was taken on either side.
            Assert.Equal(new[] { 9000, 19, 10 }, new[] { server.GameMoney, server.RealMoneyPaid, server.RealMoneyFree });
        }

        [Fact]
        public void ChangeNameKeepsTheNameOnTheServer()
        {
            Assert.Equal(NetworkSCWebError.NoError, Send(cb => Manager.ChangeName("勇者ヨシヒコ", cb)).ErrorCode);
            Assert.Equal("勇者ヨシヒコ", server.UserName);
        }

        [Fact]
        public void QuizGetDownloadsTheWeightsQuestions()
        {
            // The quiz is fetched with 1 and 1; the arguments' meaning is not shown here.
            Assert.Equal(NetworkSCWebError.NoError, Send(cb => Manager.QuizGet(1, 1, false, cb)).ErrorCode);

            var quizzes = Manager.nwSCWebCmdQuizGet.Data.data.QuizLists;
            Assert.Equal(new[] { 1, 2, 3 }, quizzes.Select(quiz => quiz.id));
            var first = quizzes[0];
            Assert.Equal(new[] { 1, 1, 1, 1, 92 }, new[] { first.genre, first.subgenre, first.style, first.star, first.quizAnswerRate });
            Assert.Equal("地理", first.tag);
            Assert.Equal("日本の首都は？", first.sentence);
            Assert.Equal(new[] { "東京", "大阪", "京都", "名古屋" }, first.answers);
        }

        [Fact]
        public void QuizGetDropsBadEntriesAndAnEmptyListIsAParseError()
        {
            // Removing indexes 1 and 2 leaves only quiz 1 in bank 1, so every other id has to come
            // from the extra entries.
            server.QuizBank[1].RemoveRange(1, 2);
            // The template holds every required field except the answers, which each entry adds
            // itself.
            const string Good = "\"quiz_id\":{0},\"quiz_genre\":1,\"quiz_subgenre\":1,\"quiz_style\":1,\"quiz_star\":1,\"quiz_sentence\":\"?\"";
            // A bare number, an array, an entry without quiz_star (10), one with quiz_style as a
            // string (11) and one with a number among its answers (12) are all dropped. Only 13 is
            // kept.
            server.ExtraQuizEntries.AddRange(new[]
            {
                "7",
                "[\"not a quiz\"]",
                "{" + string.Format(Good, 10).Replace("\"quiz_star\":1,", "") + ",\"quiz_anser\":[\"a\"],\"quiz_tag\":\"\",\"quiz_answer_rate\":1}",
                "{" + string.Format(Good, 11).Replace("\"quiz_style\":1", "\"quiz_style\":\"1\"") + ",\"quiz_anser\":[\"a\"],\"quiz_tag\":\"\",\"quiz_answer_rate\":1}",
                "{" + string.Format(Good, 12) + ",\"quiz_anser\":[\"a\",2],\"quiz_tag\":\"\",\"quiz_answer_rate\":1}",
                // tag and answer rate are optional
                "{" + string.Format(Good, 13) + ",\"quiz_anser\":[\"a\",\"b\"]}",
            });
            Assert.Equal(NetworkSCWebError.NoError, Send(cb => Manager.QuizGet(1, 0, false, cb)).ErrorCode);
            var quizzes = Manager.nwSCWebCmdQuizGet.Data.data.QuizLists;
            Assert.Equal(new[] { 1, 13 }, quizzes.Select(quiz => quiz.id));
            // The missing tag comes back as an empty string.
            Assert.Equal("", quizzes[1].tag);

            server.ExtraQuizEntries.Clear();
            Assert.Equal(NetworkSCWebError.ParseError, Send(cb => Manager.QuizGet(99, 0, false, cb)).ErrorCode);
            // After a parse error, QuizLists is an empty list rather than null.
            Assert.Empty(Manager.nwSCWebCmdQuizGet.Data.data.QuizLists);
        }
    }
}
