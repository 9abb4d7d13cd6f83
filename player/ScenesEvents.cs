// The event scene: the Map with the event page (EventQuestController and its lists, detail
// view, relief popup), the event A and B maps, the exchange and reward popups, and the raid
// stamina popup with its supply and booster frames, as blank placeholders.
using System;
using System.Linq;
using Circle;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    public static partial class Scenes
    {
        static T Part<T>(GameObject parent, string name, params Type[] more) where T : Component
        {
            return Fill(Child(parent, name, new[] { typeof(T) }.Concat(more).ToArray()).GetComponent<T>());
        }

        static T[] Parts<T>(GameObject parent, string name, int count, params Type[] more) where T : Component
        {
            return Enumerable.Range(0, count).Select(i => Part<T>(parent, name + i, more)).ToArray();
        }

        /// <summary>
        /// Everything built here hangs under the single "Map" root, and each component's fields are
        /// assigned before Fill runs on it. The Map keeps the value Fill returns, so the Map and
        /// its parts end up linked to one another.
        /// </summary>
        static void Event()
        {
            var root = Root("Map", typeof(Canvas), typeof(Map));
            var map = root.GetComponent<Map>();
            // The scenario event gets its own child under the root, and Part runs Fill on it
            // before the Map stores it.
            map.scenarioEvent = Part<ScenarioEvent>(root, "ScenarioEvent");
            // One touch-block panel is made here and given to both the quest controller and
            // SetEventA, so the two share the same blocking object.
            var block = Child(root, "TouchBlockPanel", typeof(Image));

            // イベントページ
            var page = Child(root, "EventQuestController");
            var quest = page.AddComponent<EventQuestController>();
            // 一覧は開くビューの下。イベントCのクエスト一覧は選択画面、救援一覧は救援画面の下
            quest.dayweekView = Child(page, "dayweekView");
            quest.eventBView = Child(page, "eventBView");
            quest.eventCView = Child(page, "eventCView");
            quest.eventCSelect = Child(quest.eventCView, "eventCSelect");
            quest.eventCRelief = Child(quest.eventCView, "eventCRelief");
            quest.eventCTop = Child(quest.eventCView, "eventCTop");
            quest.dayweekList = Part<QuestListController>(quest.dayweekView, "dayweekList");
            quest.eventBList = Part<QuestListController>(quest.eventBView, "eventBList");
            quest.eventCList = Part<QuestListController>(quest.eventCSelect, "eventCList");
            quest.eventCReliefList = Part<ReliefListController>(quest.eventCRelief, "eventCReliefList");
            quest.backButton = Child(page, "backButton", typeof(Image));
            quest.desideButton = Button(page, "desideButton");
            // This field holds only the Transform of the Image child, not the GameObject.
            quest.eventASelectedList = Child(page, "eventASelectedList", typeof(Image)).transform;
            quest.questDetailView = Child(page, "questDetailView", typeof(QuestDetailView));
            // Child above has already added QuestDetailView, so the stage panel is created under
            // that object and assigned straight to its component.
            quest.questDetailView.GetComponent<QuestDetailView>().stagePanel = Part<EventStagePanel>(quest.questDetailView, "stagePanel");
            // The relief popup is a separate asset from Engine.NewAsset, not a child of the page;
            // its ReliefRequest component is added to that asset.
            quest.reliefPopupPrefab = Engine.NewAsset("ReliefRequest");
            quest.reliefPopupPrefab.AddComponent<ReliefRequest>();
            quest.touchBlockPanel = block;
            // An empty sprite array rather than null, so the controller holds no quest images but
            // still has an array to read.
            quest.questImageList = new Sprite[0];
            quest.map = map;
            // map is set on the controller before Fill, and the Map keeps the object Fill returns.
            map.eventQuestController = Fill(quest);

            // イベントAのマップ
            var mapA = Child(root, "SetEventA");
            var eventA = mapA.AddComponent<SetEventA>();
            eventA.touchBlockPanel = block;
            eventA.rewardPopupButton = Button(mapA, "rewardPopupButton");
            eventA.exchangePopupButton = Button(mapA, "exchangePopupButton");
            eventA.nextPointReward = Part<RewardIcon>(mapA, "nextPointReward");
            // The six fields are set by reflection. eventBanner takes the Image component, cast to
            // object so both branches of the conditional share one type, while the five
            // backgrounds take the GameObject itself. GetField(string) finds only public fields,
            // so a renamed or non-public field returns null and SetValue then throws.
            foreach (var name in new[] { "eventBanner", "farBG", "mainBG", "nearBG", "topBG", "bottomBG" })
                typeof(SetEventA).GetField(name).SetValue(eventA, name == "eventBanner" ? (object)Child(mapA, name, typeof(Image)).GetComponent<Image>() : Child(mapA, name, typeof(Image)));
            var stages = Child(mapA, "Stages");
            var rewards = Child(mapA, "Rewards");
            // Each stage array has ten entries, and entries with the same index share a name
            // suffix: stagePanel3, stageNum3, leftArrow3, rightArrow3 and goalPanel3 all belong to
            // stage 3.
            eventA.stagePanels = Enumerable.Range(0, 10).Select(i => Child(stages, "stagePanel" + i, typeof(Image))).ToArray();
            eventA.stageNums = Parts<TextMeshProUGUI>(stages, "stageNum", 10);
            eventA.stageLeftArrows = Enumerable.Range(0, 10).Select(i => Child(stages, "leftArrow" + i)).ToArray();
            eventA.stageRightArrows = Enumerable.Range(0, 10).Select(i => Child(stages, "rightArrow" + i)).ToArray();
            eventA.stageGoalPanels = Enumerable.Range(0, 10).Select(i => Child(stages, "goalPanel" + i)).ToArray();
            // Every goal panel starts hidden.
            foreach (var goal in eventA.stageGoalPanels)
                goal.SetActive(false);
            // The ten reward icons sit under Rewards, not Stages, and are named stageReward0 to
            // stageReward9 to line up with the ten stages.
            eventA.stageRewardIcons = Parts<RewardIcon>(rewards, "stageReward", 10);
            eventA.rewardPopupPrefab = Engine.NewAsset("EventARewards");
            Fill(eventA.rewardPopupPrefab.AddComponent<EventARewards>());
            eventA.exchangePopupPrefab = Engine.NewAsset("EventPointExchange");
            var exchange = eventA.exchangePopupPrefab.AddComponent<EventPointExchange>();
            // The exchange item is built and filled as its own asset before Fill(exchange), so the
            // popup's itemPrefab already points at a complete item.
            var item = Engine.NewAsset("ExchangeItem").AddComponent<ExchangeItem>();
            item.icon = Part<RewardIcon>(item.gameObject, "icon");
            // Here Button returns a GameObject and its Button component is taken from it, whereas
            // desideButton above stores that GameObject directly.
            item.exchangeButton = Button(item.gameObject, "exchangeButton").GetComponent<Button>();
            exchange.itemPrefab = Fill(item);
            Fill(exchange);
            map.setEventA = Fill(eventA);
            // Map A is hidden only after its component has been filled and stored on the Map.
            mapA.SetActive(false);

            // イベントBのマップ
            var mapB = Child(root, "SetEventB");
            var eventB = mapB.AddComponent<SetEventB>();
            // Three texts and three icons are created, subquest0 to 2 and subquestIcon0 to 2;
            // index i of each array belongs to the same subquest.
            eventB.subquests = Parts<TextMeshProUGUI>(mapB, "subquest", 3);
            eventB.subquestIcon = Parts<Image>(mapB, "subquestIcon", 3);
            eventB.newFirstRewardIcon = Part<RewardIcon>(mapB, "newFirstRewardIcon");
            eventB.newSubquestRewardIcon = Part<RewardIcon>(mapB, "newSubquestRewardIcon");
            map.setEventB = Fill(eventB);
            // subquestEmpty and subquestMedal are not assigned in this method. They are renamed
            // only after Fill(eventB), so the names go to whatever objects eventB holds at that
            // point, and a null field here would throw.
            eventB.subquestEmpty.name = "subquestEmpty";
            eventB.subquestMedal.name = "subquestMedal";
            mapB.SetActive(false);

            // 討伐スタミナの選択と、支給品・ブースターの枠
            var popup = Child(root, "EventCStaminaSelectPopup").AddComponent<EventCStaminaSelectPopup>();
            // mainPanel keeps only the RectTransform of a child that also carries
            // BoostTicketSelectPopupFrameInOut.
            popup.mainPanel = Child(popup.gameObject, "mainPanel", typeof(BoostTicketSelectPopupFrameInOut)).GetComponent<RectTransform>();
            map.staminaSelectPopup = Fill(popup);
            // The stamina popup is hidden after it has been filled and stored on the Map.
            popup.gameObject.SetActive(false);
            // There are two supply frames, supplyFrame0 and supplyFrame1, each with an added
            // Button component. They sit under the root, not inside the popup.
            map.supplyFrames = Parts<EventCStaminaItemButtonFrame>(root, "supplyFrame", 2, typeof(Button));
            var boost = Part<EventBoostTicketButtonFrame>(root, "boostFrame");
            // The boost frame's inner buttonFrame is a child of the boost frame's own object.
            boost.buttonFrame = Part<BoostTicketButtonFrame>(boost.gameObject, "buttonFrame");
            map.boostFrame = boost;
        }
    }
}
