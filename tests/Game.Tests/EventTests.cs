/*
 * Drives the event screens end to end through the player program and the inherited fake server,
 * checking label texts printed to the console as "name: text" lines, scene objects found by type
 * or path, and the request paths and state the server keeps. Each test first opens an event page
 * with OpenEvent, then taps by scene path, presses popup buttons or calls click handlers directly,
 * and advances game time with Run and RunUntil before each check.
 */
using System.Linq;
using Circle;
using Circle.Common;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class EventTests : Online
    {
        /// <summary>
        /// Looked up again on each access, so it finds the Map of whichever scene is loaded now,
        /// including after OpenEvent reloads the scene.
        /// </summary>
        static Map Map { get { return Object.FindObjectOfType<Map>(); } }

        void OpenEvent(EventType type)
        {
            Player.Program.Run("scene Event");
            // Only output written after this point can end the wait; without the offset, a second
            // OpenEvent in one test would match the first visit's line at once.
            int before = console.ToString().Length;
            Map.OpenEvent(type);
            Assert.True(RunUntil(() => console.ToString().Substring(before).Contains("Map/EventQuestController/")));
            // Gives the page a further 0.2 seconds of game time before the caller asserts.
            Run(0.2f);
        }

        [Fact]
        public void EventAPageShowsTheFirstChapterAndPlaysItsScenarioOnce()
        {
            // With no flags saved, scenario 501000 counts as new, so opening the page plays it and
            // sets its flag.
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
            // An empty folder has no save file, so the null read shows the flag is kept on disk
            // rather than only in memory.
            Application.persistentDataPath = path + "-elsewhere";
            Assert.Null(UserDataLoader.SaveData.EventScenarioNewFlag);
            Application.persistentDataPath = path;
            OpenEvent(EventType.EventA);
            // The console holds both visits, so exactly one matching line means the second visit,
            // reading the saved flag, did not replay it.
            Assert.Single(console.ToString().Split('\n'), line => line.StartsWith("[scenario] 501000"));
        }

        [Fact]
        public void OwnLiveRaidAsksForHelpOnceAndAllClearsBothFlags()
        {
            OpenEvent(EventType.EventC);
            var popup = Object.FindObjectOfType<ReliefRequest>();
            Assert.NotNull(popup);
            Assert.Contains("eventCReliefList/listText: 救援 1件", console.ToString());
            // Asking everyone at once must send the help request and then clear both the public
            // and the friend help flags to 0.
            popup.OnClickAll();
            Assert.True(RunUntil(() => console.ToString().Contains("救援要請を送りました！")));
            Assert.Contains("/verified/raid/help/all/send", server.Received);
            var raid = GameManager.Instance.GameData.userRaid;
            Assert.Equal(new[] { 0, 0 }, new[] { raid.helpPublicEnableFlg, raid.helpFriendEnableFlg });

            // the same raid does not ask again; a dead raid never does
            OpenEvent(EventType.EventC);
            Assert.Null(Object.FindObjectOfType<ReliefRequest>());
            // The limit is as far off as an int allows, so zero life is all that sets this raid
            // apart.
            server.Raids.Add(new GameServer.RaidState { TrnUserId = server.UserId, TrnUserRaidId = 2, MstChapterId = 701, Life = 0, LimitUnixtime = int.MaxValue });
            OpenEvent(EventType.EventC);
            Assert.Null(Object.FindObjectOfType<ReliefRequest>());
        }

        [Fact]
        public void RaidStaminaPopupAnswersOnceAfterItsFrameIn()
        {
            OpenEvent(EventType.EventC);
            // The relief popup is removed so that decide reaches the stamina popup.
            Object.Destroy(Object.FindObjectOfType<ReliefRequest>().gameObject);
            Object.FindObjectOfType<EventQuestController>().OnClickDeside();
            Assert.True(RunUntil(() => Map.staminaSelectPopup.gameObject.activeSelf));
            var popup = Map.staminaSelectPopup;
            Assert.Contains("currentStaminaValueText: 現在の討伐スタミナ: <color=#cb2f2f>5</color>", console.ToString());
            Assert.Contains("supplyFrame0/countValueText: 所持数<color=#cb2f2f>3</color>個", console.ToString());
            Assert.False(Map.supplyFrames[1].CachedButton.interactable);
            popup.OnClickFullStaminaButton();
            // The first tap falls inside the popup's frame-in, so no choice is logged yet.
            Run(0.5f);
            Assert.DoesNotContain("raid stamina", console.ToString());
            popup.OnClickFullStaminaButton();
            // a close tapped during the frame-out doesn't replace the choice
            popup.OnClickCloseButton();
            Run(0.5f);
            // Only the second tap counts: Full is logged, and the later close neither adds None
            // nor leaves the popup open.
            Assert.Contains("[map] raid stamina Full", console.ToString());
            Assert.DoesNotContain("raid stamina None", console.ToString());
            Assert.False(popup.gameObject.activeSelf);
        }

        /// <summary>
        /// Runs the tap as a player command on the object's scene path, so it reaches the button
        /// through the scene rather than by calling its handler.
        /// </summary>
        static void Tap(string path) { Player.Program.Run("call UnityEngine.EventSystems.PointerInput.Tap " + path); }

        const string Yes = "GameController(Clone)/PopupManager/Popup/Window/button2_1";

        /// <summary>Taps a row's exchange button once the list is back, then the popup's yes.</summary>
        void TapExchange(string item)
        {
            var button = "Map/EventPointExchange(Clone)/content/" + item + "/exchangeButton";
            // The list may be rebuilt after each exchange, so the row is awaited before tapping.
            Assert.True(RunUntil(() => GameObject.Find(button) != null), "list");
            Tap(button);
            // The confirm popup is open once its yes button is active.
            Assert.True(RunUntil(() => PopupManager.Instance.button2_1.isActiveAndEnabled), "asked");
            Tap(Yes);
        }

        [Fact]
        public void ExchangeRowsAreTappedAndTheServerRefusesShortPointsAndEmptyStock()
        {
            OpenEvent(EventType.EventA);
            Object.FindObjectOfType<EventQuestController>().OnClickDeside();
            Assert.True(RunUntil(() => Map.setEventA.gameObject.activeSelf));
            Map.setEventA.OnOpenExchangePopup();
            Assert.True(RunUntil(() => GameObject.Find("Item202") != null), "rows");
            // Item202 is bought once until none are left; Item201 has a stock of two.
            var dear = GameObject.Find("Item202").GetComponent<ExchangeItem>();
            var cheap = GameObject.Find("Item201").GetComponent<ExchangeItem>();

            // the second row is bought by a tap on its own button
            TapExchange("Item202");
            Assert.True(RunUntil(() => console.ToString().Contains("「ジェム20個」を\n交換し、獲得致しました！")), "bought");
            Press(PopupManager.Instance.button1_1);
            Assert.True(RunUntil(() => dear.itemLimitNum.text == "0"), "none left");

            // the server counts fewer points than the client: short, then all is refreshed
            server.GameMoney = 100;
            TapExchange("Item201");
            Assert.True(RunUntil(() => console.ToString().Contains("遊玉ptが足りません")), "short");
            // Points are restored before the error closes, so the refresh that follows brings in
            // enough for both remaining buys.
            server.GameMoney = 6000;
            int sent = server.Received.Count;
            Press(PopupManager.Instance.button1_1);
            Assert.True(RunUntil(() => server.Received.Skip(sent).Contains("/verified/quest/refresh")), "refreshed");
            // Closing the error sends four refreshes in this order: shop, supply, money, then
            // quest.
            Assert.Equal(new[] { "/verified/shop/refresh", "/verified/supply/refresh", "/verified/money/refresh", "/verified/quest/refresh" }, server.Received.Skip(sent).Take(4));

            // the stock of two is bought; the row shows the server's count
            for (int left = 1; left >= 0; left--)
            {
                TapExchange("Item201");
                Assert.True(RunUntil(() => PopupManager.Instance.popupTitle.GetComponent<TMPro.TextMeshProUGUI>().text == "交換完了"), "bought " + left);
                Press(PopupManager.Instance.button1_1);
                Assert.True(RunUntil(() => cheap.itemLimitNum.text == left.ToString()), left + " left");
            }
            Assert.Equal(2, server.CommodityCounts[201]);

            // sold out: the greyed yes takes no tap; pressed anyway, the server refuses
            Run(0.5f);
            sent = server.Received.Count;
            TapExchange("Item201");
            // The greyed yes ignores the tap, so no request reaches the server.
            Run(0.5f);
            Assert.Equal(sent, server.Received.Count);
            // Calling the handler directly passes the greyed button, so the server itself answers
            // with code 1002.
            PopupManager.Instance.OnPushButton1();
            Assert.True(RunUntil(() => console.ToString().Contains("交換できませんでした")), "refused");
            Assert.Contains("ERROR CODE=1002,MESSAGE=在庫がありません", console.ToString());
            Assert.Equal(2, server.CommodityCounts[201]);
            // Two buys spent all 6000 points, and the refused third leaves both the count and the
            // points unchanged.
            Assert.Equal(0, server.GameMoney);
        }

        [Fact]
        public void EachListRowOpensTheChapterItStandsFor()
        {
            // event C: the player's raid is on row 0, its own chapter 701, by tap and by decide
            OpenEvent(EventType.EventC);
            Object.Destroy(Object.FindObjectOfType<ReliefRequest>().gameObject);
            Assert.Contains("stagePanel/title: 魔神の祭壇", console.ToString());
            var page = Object.FindObjectOfType<EventQuestController>();
            page.OnClickEventCSelect();
            // Row 0 is the player's own raid, logged as a User raid with index 0.
            Player.Program.Run("call QuestListController.OnClickQuest 0");
            Assert.True(RunUntil(() => console.ToString().Contains("[map] raid User 0")));
            Assert.True(RunUntil(() => Map.staminaSelectPopup.gameObject.activeSelf));
            Map.staminaSelectPopup.gameObject.SetActive(false);
            // The offset limits the next check to text printed when decide reopens the popup.
            int before = console.ToString().Length;
            page.OnClickDeside();
            Assert.True(RunUntil(() => Map.staminaSelectPopup.gameObject.activeSelf));
            Assert.Contains("※炎の魔神討伐では", console.ToString().Substring(before));

            // event B: row 1 is the second chapter
            OpenEvent(EventType.EventB);
            // Row 1 must open the second chapter, whose first reward, ten gems, differs from the
            // first chapter's five.
            Player.Program.Run("call QuestListController.OnClickQuest 1");
            Object.FindObjectOfType<EventQuestController>().OnClickDeside();
            Assert.True(RunUntil(() => Map.setEventB.gameObject.activeSelf));
            Assert.Equal("ジェム×10", Map.setEventB.newFirstRewardIcon.label.text);
        }

        [Fact]
        public void EventAMapWalksOnceFromTheStageClearedSinceTheLastRefresh()
        {
            OpenEvent(EventType.EventA);
            // The stage moves on only on the server, so the next OpenEvent loads it from the
            // refresh.
            server.EventAStage = 2; // the server moved on, as a stage clear does
            OpenEvent(EventType.EventA);
            Object.FindObjectOfType<EventQuestController>().OnClickDeside();
            Assert.True(RunUntil(() => Map.setEventA.gameObject.activeSelf));
            var map = Map.setEventA;
            Assert.True(map.stagePanels[0].activeSelf);
            Assert.Equal("STAGE 1", map.stageNums[0].text);
            // The avatar starts at y 40 on stage 1 and, two seconds later, has walked to -40.
            Assert.Equal(40f, map.avatarParent.transform.localPosition.y);
            Run(2f);
            Assert.Equal(-40f, map.avatarParent.transform.localPosition.y);

            // the next visit stands still at stage 2
            map.SetDetail(501, 2);
            Assert.False(map.stagePanels[0].activeSelf);
            Assert.Equal("ジェムetc.", map.nextPointRewardName.text); // set anew on each visit
        }

        [Fact]
        public void EventBShowsRewardsAndSubQuestsWithMedals()
        {
            OpenEvent(EventType.EventB);
            Assert.Contains("eventBList/listText: Event_B イベントB 2件", console.ToString());
            Object.FindObjectOfType<EventQuestController>().OnClickDeside();
            Run(0.5f);
            var eventB = Map.setEventB;
            Assert.Equal(new[] { "クエストをクリアする", "3ターン以内にクリアする", "全問正解でクリアする" }, eventB.subquests.Select(t => t.text));
            // Subquests one and three show a medal and the second an empty slot, in the same order
            // as the texts.
            Assert.Equal(new[] { "subquestMedal", "subquestEmpty", "subquestMedal" }, eventB.subquestIcon.Select(i => i.sprite.name));
            Assert.Equal("ジェム×5", eventB.newFirstRewardIcon.label.text);
            Assert.Equal("遊玉×2000", eventB.newSubquestRewardIcon.label.text);
        }
    }
}
