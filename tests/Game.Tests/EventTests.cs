using System.Linq;
using Circle;
using Circle.Common;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class EventTests : Online
    {
        static Map Map { get { return Object.FindObjectOfType<Map>(); } }

        void OpenEvent(EventType type)
        {
            Player.Program.Run("scene Event");
            int before = console.ToString().Length;
            Map.OpenEvent(type);
            Assert.True(RunUntil(() => console.ToString().Substring(before).Contains("Map/EventQuestController/")));
            Run(0.2f);
        }

        [Fact]
        public void EventAPageShowsTheFirstChapterAndPlaysItsScenarioOnce()
        {
            UserDataLoader.SaveData.EventScenarioNewFlag = null;
            OpenEvent(EventType.EventA);
            var text = console.ToString();
            Assert.Contains("eventAQuestName: 星の迷宮", text);
            Assert.Contains("eventAQuestStamina: スタミナ -6", text);
            Assert.Contains("stagePanel/title: 星の迷宮 STAGE 1", text);
            Assert.True(UserDataLoader.SaveData.EventScenarioNewFlag[501000]);
            Assert.Equal(501000, UserDataLoader.SaveData.EventALastScenarioId);

            // The flag is read back from the saved file.
            var path = Application.persistentDataPath;
            Application.persistentDataPath = path + "-elsewhere";
            Assert.Null(UserDataLoader.SaveData.EventScenarioNewFlag);
            Application.persistentDataPath = path;
            OpenEvent(EventType.EventA);
            Assert.Single(console.ToString().Split('\n'), line => line.StartsWith("[scenario] 501000"));
        }

        [Fact]
        public void OwnLiveRaidAsksForHelpOnceAndAllClearsBothFlags()
        {
            OpenEvent(EventType.EventC);
            var popup = Object.FindObjectOfType<ReliefRequest>();
            Assert.NotNull(popup);
            Assert.Contains("eventCReliefList/listText: 救援 1件", console.ToString());
            popup.OnClickAll();
            Assert.True(RunUntil(() => console.ToString().Contains("救援要請を送りました！")));
            Assert.Contains("/verified/raid/help/all/send", server.Received);
            var raid = GameManager.Instance.GameData.userRaid;
            Assert.Equal(new[] { 0, 0 }, new[] { raid.helpPublicEnableFlg, raid.helpFriendEnableFlg });

            // the same raid does not ask again; a dead raid never does
            OpenEvent(EventType.EventC);
            Assert.Null(Object.FindObjectOfType<ReliefRequest>());
            server.Raids.Add(new GameServer.RaidState { TrnUserId = server.UserId, TrnUserRaidId = 2, MstChapterId = 701, Life = 0, LimitUnixtime = int.MaxValue });
            OpenEvent(EventType.EventC);
            Assert.Null(Object.FindObjectOfType<ReliefRequest>());
        }

        [Fact]
        public void RaidStaminaPopupAnswersOnceAfterItsFrameIn()
        {
            OpenEvent(EventType.EventC);
            Object.Destroy(Object.FindObjectOfType<ReliefRequest>().gameObject);
            Object.FindObjectOfType<EventQuestController>().OnClickDeside();
            Assert.True(RunUntil(() => Map.staminaSelectPopup.gameObject.activeSelf));
            var popup = Map.staminaSelectPopup;
            Assert.Contains("currentStaminaValueText: 現在の討伐スタミナ: <color=#cb2f2f>5</color>", console.ToString());
            Assert.Contains("supplyFrame0/countValueText: 所持数<color=#cb2f2f>3</color>個", console.ToString());
            Assert.False(Map.supplyFrames[1].CachedButton.interactable);
            popup.OnClickFullStaminaButton();
            Run(0.5f);
            Assert.DoesNotContain("raid stamina", console.ToString());
            popup.OnClickFullStaminaButton();
            Run(0.5f);
            Assert.Contains("[map] raid stamina Full", console.ToString());
            Assert.False(popup.gameObject.activeSelf);
        }

        [Fact]
        public void ExchangeRefusesShortPointsAndEmptyStockAndBuysOtherwise()
        {
            OpenEvent(EventType.EventA);
            Object.FindObjectOfType<EventQuestController>().OnClickDeside();
            Assert.True(RunUntil(() => Map.setEventA.gameObject.activeSelf));
            Map.setEventA.OnOpenExchangePopup();
            Assert.True(RunUntil(() => GameObject.Find("Item202") != null), "rows");
            var dear = GameObject.Find("Item202").GetComponent<ExchangeItem>();
            var cheap = GameObject.Find("Item201").GetComponent<ExchangeItem>();

            // 50,000 pt is more than held: the OK button is off
            dear.OnClickItemExchange();
            Assert.False(PopupManager.Instance.button2_1.interactable);
            Press(PopupManager.Instance.button2_2);

            // the server counts fewer points than the client: short, then all is refreshed
            server.GameMoney = 100;
            cheap.OnClickItemExchange();
            Press(PopupManager.Instance.button2_1);
            Assert.True(RunUntil(() => console.ToString().Contains("遊玉ptが足りません")), "short");
            server.GameMoney = 10000;
            Press(PopupManager.Instance.button1_1);
            Assert.True(RunUntil(() => server.Received.Last() == "/verified/quest/refresh"), "refreshed");
            Assert.Equal(new[] { "/verified/shop/refresh", "/verified/supply/refresh", "/verified/money/refresh", "/verified/quest/refresh" }, server.Received.Skip(server.Received.Count - 4));

            // enough points: bought through ShopBuy, the row shows one fewer left
            Run(0.5f);
            cheap.OnClickItemExchange();
            Press(PopupManager.Instance.button2_1);
            Assert.True(RunUntil(() => console.ToString().Contains("交換し、獲得致しました！")), "bought");
            Press(PopupManager.Instance.button1_1);
            Assert.True(RunUntil(() => GameManager.Instance.GameData.shopCommodityCountList[201].currentCount == 1 && server.Received.Last() == "/verified/quest/refresh"), "counted");
            Assert.True(RunUntil(() => cheap.itemLimitNum.text == "1"), "one left");
            Assert.Equal(1, server.CommodityCounts[201]);
        }

        [Fact]
        public void EventAMapWalksOnceFromTheStageClearedSinceTheLastRefresh()
        {
            OpenEvent(EventType.EventA);
            server.EventAStage = 2; // the server moved on, as a stage clear does
            OpenEvent(EventType.EventA);
            Object.FindObjectOfType<EventQuestController>().OnClickDeside();
            Assert.True(RunUntil(() => Map.setEventA.gameObject.activeSelf));
            var map = Map.setEventA;
            Assert.True(map.stagePanels[0].activeSelf);
            Assert.Equal("STAGE 1", map.stageNums[0].text);
            Assert.Equal(40f, map.avatarParent.transform.localPosition.y);
            Run(2f);
            Assert.Equal(-40f, map.avatarParent.transform.localPosition.y);

            // the next visit stands still at stage 2
            map.SetDetail(501, 2);
            Assert.False(map.stagePanels[0].activeSelf);
        }

        [Fact]
        public void EventBShowsRewardsAndSubQuestsWithMedals()
        {
            OpenEvent(EventType.EventB);
            Assert.Contains("eventBList/listText: Event_B イベントB 1件", console.ToString());
            Object.FindObjectOfType<EventQuestController>().OnClickDeside();
            Run(0.5f);
            var eventB = Map.setEventB;
            Assert.Equal(new[] { "クエストをクリアする", "3ターン以内にクリアする", "全問正解でクリアする" }, eventB.subquests.Select(t => t.text));
            Assert.Equal(new[] { "subquestMedal", "subquestEmpty", "subquestMedal" }, eventB.subquestIcon.Select(i => i.sprite.name));
            Assert.Equal("ジェム×5", eventB.newFirstRewardIcon.label.text);
            Assert.Equal("遊玉×2000", eventB.newSubquestRewardIcon.label.text);
        }
    }
}
