/*
 * Drives the event quest screen. SetEvent activates the view for one event type and fills its
 * quest list from GameManager's chapter data. When it finds a chapter id, it then plays that
 * chapter's opening scenario and records it in the save data. The stored eventType then steers
 * OnClickDeside, OnReturnQuestSelect and RedrawDetailPanel, so SetEvent runs before them. For
 * event C, SetRaid stores the raid callback that SetUserRaid hands to the list and may show the
 * relief-request popup. The OnClickEventC* and OnClickRelief handlers switch among its top, select
 * and relief sub-views, while Start launches looping DOTween fades.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Circle
{
	public class EventQuestController : MonoBehaviour
	{
		//曜日クエスト用オブジェクト群
		[Header("曜日クエストのオブジェクト")]
		public GameObject dayweekView;
		public QuestListController dayweekList;

		//ブーストクエスト用オブジェクト群
		[Header("ブーストクエストのオブジェクト")]
		public GameObject boostView;

		//イベントA用オブジェクト群
		[Header("イベントAのオブジェクト")]
		public GameObject eventAView;
		public Transform eventAList, eventASelectedList;
		public TMPro.TextMeshProUGUI eventAQuestName, eventAQuestStamina, eventAQuestStageNum;

		//イベントB用オブジェクト群
		[Header("イベントBのオブジェクト")]
		public GameObject eventBView;
		public QuestListController eventBList;

		//イベントC用オブジェクト群
		[Header("イベントCのオブジェクト")]
		public GameObject eventCView;
		public QuestListController eventCList;
		public ReliefListController eventCReliefList;
		public GameObject backButton, eventCTop, eventCReliefButton;
		public Image eventCReliefIcon, eventCReliefBack;
		public GameObject eventCSelect, eventCRelief;
		public TMPro.TextMeshProUGUI reliefNum;
		
		//共通オブジェクト群
		[Header("共通のオブジェクト")]
		public GameObject questDetailView, desideButton, cornerButton;
		public GameObject reliefPopupPrefab;
		public RectTransform listPrefab;

		//QuestType順に格納
		[Header("QuestType順に格納")]
		public Sprite[] questImageList;

		/// <summary>
		/// Defaults to DayWeek; SetEvent overwrites it and every switch on event type in the class
		/// reads it.
		/// </summary>
		private EventType eventType = EventType.DayWeek;
		public Map map;

		private EventCType eventCType;

		/// <summary>
		/// Receives (index, name) when a quest is chosen; it is passed down to the list controllers
		/// and called directly by OnClickEventAQuest with index 0.
		/// </summary>
		private Action<int, string> callback;

		/// <summary>
		/// Set only by SetRaid; SetUserRaid hands it to eventCList, so the list gets null if
		/// SetRaid has not been called yet.
		/// </summary>
		private Action<RaidType, int> raidCallback;

		/// <summary>
		/// Its Image is darkened and made to catch raycasts while the relief popup is open, and
		/// ClosePopupCallback clears both again.
		/// </summary>
		public GameObject touchBlockPanel;

		/// <summary>
		/// Shows the view for the given event type and fills its list. When a chapter id was found,
		/// it plays that chapter's opening scenario unless the save data marks it as played.
		/// </summary>
		public void SetEvent(EventType type, Map map, Action<int, string> callback)
		{
			this.gameObject.SetActive(true);
			eventType = type;
			this.callback = callback;
			this.map = map;

			// Stays -1 for DayWeek and Boost, and for EventB or EventC with no chapters, which
			// makes the scenario step below return early.
			int id = -1;

			switch (eventType) {
				case EventType.DayWeek:
				// With no weekly chapters the day-of-week view is not activated at all.
				if (GameManager.Instance.GameData.eventWeekChapterList.Count < 1)
				{
					break;
				}

				this.dayweekView.SetActive(true);
				var weekID = GameManager.Instance.WeekChapterType;
				var type1 = QuestType.Event_Chapter;
				var questName = "曜日ダンジョン";
				// Maps the two-character week code to the weekly quest type; an unlisted code
				// keeps Event_Chapter.
				switch (weekID)
				{
					case "01":
						type1 = QuestType.Weekly_Fire;
						break;
					case "02":
						type1 = QuestType.Weekly_Water;
						break;
					case "03":
						type1 = QuestType.Weekly_Leaf;
						break;
					case "04":
						type1 = QuestType.Weekly_Light;
						break;
					case "05":
						type1 = QuestType.Weekly_Dark;
						break;
					case "06":
					case "07":
					case "08":
						type1 = QuestType.Weekly_PowerUp;
						break;
				}
				// Rebuilt from scratch each time so it holds only the chapters matching the
				// current week code.
				GameManager.Instance.GameData.currentWeekChapterList.Clear();
				foreach (var chapter in GameManager.Instance.GameData.eventWeekChapterList.Values)
				{
					// Characters 2 and 3 of the chapter id's decimal form are compared with the
					// week code; e.g. id 1030005 gives "03" and matches the Leaf week. An id
					// shorter than three digits makes Substring throw.
					if (weekID == chapter.mstChapterId.ToString().Substring(1,2))
					{
						GameManager.Instance.GameData.currentWeekChapterList.Add(chapter.mstChapterId.ToString(), chapter);
					}
				}
				this.dayweekList.SetList(type1, questName, GameManager.Instance.GameData.currentWeekChapterList.Count, this.callback);
				break;

			case EventType.Boost:
				break;

			case EventType.EventA:
				this.eventAView.SetActive(true);
				// Only the first chapter in the dictionary's enumeration order is used; an empty
				// eventAChapterList leaves this null and the next line throws.
				Data.ChapterList eventAChapter = null;
				foreach (var chapter in GameManager.Instance.GameData.eventAChapterList.Values)
				{
					eventAChapter = chapter;
					break;
				}
				this.eventAQuestName.text = eventAChapter.name;
				this.eventAQuestStamina.text = string.Format("スタミナ -{0}", eventAChapter.quest[0].cost);
				this.eventAQuestStageNum.text = eventAChapter.quest[0].questNo.ToString();
				id = eventAChapter.mstChapterId;

				this.Open();
				break;

			case EventType.EventB:
				this.eventBView.SetActive(true);
				string eventName = "イベントB";
				int eventBCount = 0;
				// Counts the chapters and keeps the first one's id for the scenario check.
				foreach (var chapter in GameManager.Instance.GameData.eventBChapterList.Values)
				{
					if (eventBCount == 0)
					{
						id = chapter.mstChapterId;
					}
					eventBCount++;
				}
				this.eventBList.SetList(QuestType.Event_B, eventName, eventBCount, this.callback);
				break;

			case EventType.EventC:
				this.eventCView.SetActive(true);
				// Shows the relief button only when at least one help request exists.
				SetReliefButton (true);
				this.backButton.GetComponent<Image> ().enabled = false;
				this.desideButton.SetActive (false);
				this.cornerButton.SetActive (true);
				this.Open();
				string eventCName = "イベントC";
				int eventCCount = 0;
				foreach (var chapter in GameManager.Instance.GameData.eventCChapterList.Values)
				{
					if (eventCCount == 0)
					{
						id = chapter.mstChapterId;
					}
					eventCCount++;
				}
				this.eventCList.SetList(QuestType.Event_C, eventCName, eventCCount, this.callback);
				this.eventCList.SetClickCallback (() => {
					this.cornerButton.SetActive(true);
				});
				var userRaid = GameManager.Instance.GameData.userRaid;
				// Applies only when the raid belongs to this user, still has life, and GetDiffTime
				// of its limit is zero or less. In that case only the list entry for the raid's
				// chapter stays active and receives the raid callback, and every other entry is
				// hidden.
				if (userRaid.trnUserId.ToString() == GameManager.Instance.GameData.trnUserId && userRaid.life > 0 && GameManager.GetDiffTime(userRaid.limitUnixtime) <= 0)
				{
					// Walks the same enumeration order SetList received, so raidIndex is each
					// chapter's list position.
					int raidIndex = 0;
					foreach (var chapter in GameManager.Instance.GameData.eventCChapterList.Values)
					{
						if (chapter.mstChapterId == userRaid.mstChapterId)
						{
							this.eventCList.SetActiveList(raidIndex, true);
							SetUserRaid(raidIndex);
						}
						else
						{
							this.eventCList.SetActiveList(raidIndex, false);
						}
						raidIndex++;
					}
				}
				this.eventCTop.SetActive (true);
				this.eventCSelect.SetActive (false);
				this.eventCRelief.SetActive (false);
				questDetailView.GetComponent<QuestDetailView> ().OnOpenEventCTop ();
				break;
			}

			//初回のみシナリオを見る
			if (id < 0)
			{
				// No chapter id means there is no scenario to show.
				return;
			}

			// The chapter id times 1000, e.g. chapter 5001 gives 5001000; it is both the key in
			// EventScenarioNewFlag and the id passed to OpenScenarioEvent.
			int scenarioEventId = id * 1000;
			var saveData = UserDataLoader.SaveData;
			string bgmID = "bgm002";
			switch (eventType) {
				case EventType.EventA:
					bgmID = "bgm014";
					break;

				case EventType.EventB:
				case EventType.EventC:
					bgmID = "bgm013";
					break;

			}

			bool isPlay = false;

			// A null dictionary is replaced with an empty one so the lookups below work.
			if(saveData.EventScenarioNewFlag == null){
				saveData.EventScenarioNewFlag = new Dictionary<int, bool>();
			}

			//シーンイベントプレイ済みかチェック
			foreach (var i in saveData.EventScenarioNewFlag.Keys)
			{
				Debug.Log("登録済みkey:" + i);
			}
			// A key stored as false and a missing key both lead to a play attempt. The flag is set
			// true and the last scenario id saved only when OpenScenarioEvent returns true, so a
			// scenario that fails to open is tried again on the next visit.
			if (saveData.EventScenarioNewFlag.TryGetValue (scenarioEventId, out isPlay)) {

				//プレイしていなかったらプレイし、再生時間の記録を行う
				if (!isPlay && map.scenarioEvent.OpenScenarioEvent (scenarioEventId, null, bgmID)) {
					saveData.EventScenarioNewFlag [scenarioEventId] = true;
					switch (eventType) {
					case EventType.EventA:
						saveData.EventALastScenarioId = scenarioEventId;
						break;
					case EventType.EventB:
						saveData.EventBLastScenarioId = scenarioEventId;
						break;
					case EventType.EventC:
						saveData.EventCLastScenarioId = scenarioEventId;
						break;
					}
					// Persists the flag and last scenario id immediately after a successful open.
					UserDataLoader.Save();
				}
			} else {
				if (map.scenarioEvent.OpenScenarioEvent (scenarioEventId, null, bgmID)) {
					saveData.EventScenarioNewFlag.Add (scenarioEventId, true);
					switch (eventType) {
					case EventType.EventA:
						saveData.EventALastScenarioId = scenarioEventId;
						break;
					case EventType.EventB:
						saveData.EventBLastScenarioId = scenarioEventId;
						break;
					case EventType.EventC:
						saveData.EventCLastScenarioId = scenarioEventId;
						break;
					}
					UserDataLoader.Save();
				}
			}
		}

		/// <summary>
		/// ユーザー救援情報を表示する
		/// </summary>
		/// <param name="index">Index.</param>
		public void SetUserRaid(int index){
			//ひとつしかないので、tapで詳細を表示
			eventCList.SetChangeCallback (raidCallback, index);

			eventCList.SetClickCallback (() => {
				this.cornerButton.SetActive(true);
			});
		}

		/// <summary>
		/// 救援表示の場合
		/// </summary>
		/// <param name="callback">Callback.</param>
		public void SetRaid(Action<RaidType, int> callback){
			// Stored so SetUserRaid can pass it to eventCList when SetEvent finds an active raid.
			raidCallback = callback;
			eventCReliefList.SetList (callback);
			eventCReliefList.SetClickCallback (() => {
				this.cornerButton.SetActive(true);
			});
			questDetailView.GetComponent<QuestDetailView>().OnOpenEventCRelief();
			// The request popup needs SendRelief set and the user's raid alive, before its limit
			// (GetDiffTime < 0) and open for public help. The last raid result must also belong to
			// this user. SendRelief is cleared straight away, so the popup appears once per time
			// it is set.
			if (GameManager.Instance.SendRelief && GameManager.Instance.GameData.userRaid.life > 0 && GameManager.GetDiffTime(GameManager.Instance.GameData.userRaid.limitUnixtime) < 0 && GameManager.Instance.GameData.userRaid.helpPublicEnableFlg == 1 && GameManager.Instance.GameData.raidQuestResultData.raidDetail.trnUserId.ToString() == GameManager.Instance.GameData.trnUserId) {

				//救援依頼表示
				GameManager.Instance.SendRelief = false;
				SoundManager.Instance.Play ("se_popup_02");
				var popup = Instantiate(reliefPopupPrefab).transform;
				// Parented beside the touch-block panel and moved last so it draws above it; scale
				// and position are reset after reparenting.
				popup.SetParent(this.touchBlockPanel.transform.parent);
				popup.SetAsLastSibling();
				popup.localScale=Vector3.one;
				popup.localPosition = Vector3.zero;
				// A half-transparent black panel that catches raycasts blocks input behind the
				// popup until ClosePopupCallback clears it.
				this.touchBlockPanel.GetComponent<Image> ().color = new Color (0, 0, 0, 0.5f);
				this.touchBlockPanel.GetComponent<Image> ().raycastTarget = true;
				popup.GetComponent<ReliefRequest> ().SetSendNothing (ClosePopupCallback);
				popup.GetComponent<ReliefRequest> ().SetSendAll (() => {
					//要請送信
					Common.SCWeb.NetworkSCWebManager.Instance.RaidHelpAll (req => {
						string popupMessage = string.Empty;
						if(req.ErrorCode == Common.SCWeb.ErrorCode.None){
							
							popupMessage = "<align=center>救援要請を送りました！</align>";
							// Success clears both the public and the friend flag, so the popup
							// condition above fails next time.
							GameManager.Instance.GameData.userRaid.helpPublicEnableFlg = 0;
							GameManager.Instance.GameData.userRaid.helpFriendEnableFlg = 0;
							SoundManager.Instance.Play ("se_popup_02");
						}else{
							popupMessage = "<align=center>救援要請を送れませんでした</align>";
							SoundManager.Instance.Play ("se_popup_01");
						}
						// Both outcomes end in an OK popup whose close handler restores the
						// touch-block panel.
						Common.PopupManager.Instance.ShowPopup (string.Empty , popupMessage , Common.PopupMode.OK , ClosePopupCallback , string.Empty , string.Empty , string.Empty , false , false);
					});
				});
				popup.GetComponent<ReliefRequest> ().SetSendFriend (() => {
					//要請送信
					Common.SCWeb.NetworkSCWebManager.Instance.RaidHelpFriend (req => {
						string popupMessage = string.Empty;
						if(req.ErrorCode == Common.SCWeb.ErrorCode.None){
							popupMessage = "<align=center>救援要請を送りました！</align>";
							// Sending to friends clears only the friend flag; helpPublicEnableFlg
							// keeps its value.
							GameManager.Instance.GameData.userRaid.helpFriendEnableFlg = 0;
							SoundManager.Instance.Play ("se_popup_02");
						}else{
							popupMessage = "<align=center>救援要請を送れませんでした</align>";
							SoundManager.Instance.Play ("se_popup_01");
						}
						Common.PopupManager.Instance.ShowPopup (string.Empty , popupMessage , Common.PopupMode.OK , ClosePopupCallback , string.Empty , string.Empty , string.Empty , false , false);
					});
				});
			}
		}

		public void Open()
		{
			this.gameObject.SetActive(true);
			this.questDetailView.SetActive(true);
			// Always shows the detail panel for index 0 of the current event type.
			this.RedrawDetailPanel (QuestType.Event_Chapter, 0);
		}

		public void Close()
		{
			this.gameObject.SetActive(false);
			this.questDetailView.SetActive(false);
		}

		public void ResetPanel()
		{
			// SetEvent only activates views, so a view from an earlier SetEvent stays visible
			// unless this is called.
			this.dayweekView.SetActive(false);
			this.boostView.SetActive(false);
			this.eventAView.SetActive(false);
			this.eventBView.SetActive(false);
			this.eventCView.SetActive(false);
		}

		public void OnClickDeside()
		{
			// Routes the decide button to the active event's list; for EventC the relief list
			// handles it while the relief sub-view is visible.
			switch (eventType) {
				case EventType.DayWeek:
				dayweekList.OnClickDeside ();
				break;
			case EventType.Boost:
				break;
			case EventType.EventA:
				OnClickEventAQuest ();
				break;
			case EventType.EventB:
				eventBList.OnClickDeside ();
				break;
			case EventType.EventC:
				this.cornerButton.SetActive(true);
				if (this.eventCRelief.activeSelf) {
					eventCReliefList.OnClickDeside ();
				} else {
					eventCList.OnClickDeside ();
				}
				break;

			}
		}

		public void OnPrepareEventTop()
		{
			this.desideButton.SetActive (true);
			this.cornerButton.SetActive (true);	//Activeを切り替えるたびに古いボタンが表示されてしまうので暫定対応
		}

		public void OnReturnQuestSelect()
		{
			switch (eventType) {
			case EventType.DayWeek:
				dayweekList.Open ();
				break;
			case EventType.Boost:
				break;
			case EventType.EventA:
				break;
			case EventType.EventB:
				break;
			case EventType.EventC:
				// The corner button is also reset to unit scale before the EventC list reopens.
				this.cornerButton.SetActive(false);	//ルートに戻った時だけ消したいので
				this.cornerButton.GetComponent<RectTransform> ().localScale = new Vector3( 1, 1, 1);
				eventCList.Open ();
				break;
			}
		}

		public void OnClickEventAQuest()
		{
			// Index 0 because EventA has a single quest; the name comes from the label SetEvent
			// filled.
			this.callback(0, this.eventAQuestName.text);
		}

		public void OnClickEventAScenarioButton()
		{
			SoundManager.Instance.Play("se_ok_03");
			var saveData = UserDataLoader.SaveData;
			// Zero means SetEvent has not recorded an EventA scenario yet, so nothing plays.
			if (saveData.EventALastScenarioId != 0)
			{
				this.map.scenarioEvent.OpenScenarioEvent(saveData.EventALastScenarioId, null, "bgm014");
			}
		}

		public void OnClickEventBScenarioButton()
		{
			SoundManager.Instance.Play("se_ok_03");
			var saveData = UserDataLoader.SaveData;
			if (saveData.EventBLastScenarioId != 0)
			{
				this.map.scenarioEvent.OpenScenarioEvent(saveData.EventBLastScenarioId, null, "bgm013");
			}
		}

		public void OnClickEventCScenarioButton()
		{
			SoundManager.Instance.Play("se_ok_03");
			var saveData = UserDataLoader.SaveData;
			if (saveData.EventCLastScenarioId != 0)
			{
				this.map.scenarioEvent.OpenScenarioEvent(saveData.EventCLastScenarioId, null, "bgm013");
			}
		}

		public void OnClickEventCSelect()
		{
			// OnClickEventCSelect, OnClickEventCTop and OnClickRelief each activate exactly one of
			// eventCTop, eventCSelect and eventCRelief and tell QuestDetailView which sub-view is
			// open.
			SoundManager.Instance.Play("se_ok_02");
			this.cornerButton.SetActive(false);
			this.desideButton.SetActive(true);

			//救援依頼があったら
			SetReliefButton (true);
			this.backButton.GetComponent<Image> ().enabled = true;

			this.eventCTop.SetActive (false);
			this.eventCSelect.SetActive (true);
			this.eventCRelief.SetActive (false);
			questDetailView.GetComponent<QuestDetailView> ().OnOpenEventCSelect ();
		}

		public void OnClickEventCTop(){
			SoundManager.Instance.Play("se_cancel_01");
			this.cornerButton.SetActive(true);
			this.desideButton.SetActive(false);

			//救援依頼があったら
			SetReliefButton (true);
			this.backButton.GetComponent<Image> ().enabled = false;

			this.eventCTop.SetActive (true);
			this.eventCSelect.SetActive (false);
			this.eventCRelief.SetActive (false);
			questDetailView.GetComponent<QuestDetailView> ().OnOpenEventCTop ();
		}

		public void OnClickRelief(){
			SoundManager.Instance.Play("se_ok_02");
			this.cornerButton.SetActive(false);
			// The decide button is shown and made clickable only when there are help requests to
			// choose from.
			if (GameManager.Instance.GameData.raidHelpList.Count > 0) {
				desideButton.SetActive (true);
				desideButton.GetComponent<Image> ().color = new Color (1, 1, 1, 1);
				desideButton.GetComponent<Button> ().enabled = true;
			} else {
				desideButton.SetActive (false);
			}

			//救援依頼があったら
			SetReliefButton (false);
			this.backButton.GetComponent<Image> ().enabled = true;

			this.eventCTop.SetActive (false);
			this.eventCSelect.SetActive (false);
			this.eventCRelief.SetActive (true);
			questDetailView.GetComponent<QuestDetailView> ().OnOpenEventCRelief ();
		}

		void Start()
		{
			// Starts endless pulses on the relief icon and background with a 2 s fade and a 1 s
			// hold.
			OnFadeIn (eventCReliefIcon, 2, 1);
			OnFadeIn (eventCReliefBack, 2, 1);
			this.backButton.GetComponent<Image> ().enabled = false;

			// Loops forever (-1), fading the selection highlight out and back in over 2 s per
			// cycle.
			DOTween.Sequence()
				.Append(eventASelectedList.GetComponent<Image>().DOFade(0, 1.0f).SetEase(Ease.InQuad))
				.Append(eventASelectedList.GetComponent<Image>().DOFade(1, 1.0f).SetEase(Ease.OutQuad))
				.SetLoops(-1);
		}

		void Update()
		{
			// Copied every frame so the highlight overlay keeps the same scale as the list it
			// covers.
			eventASelectedList.localScale = eventAList.localScale;
		}
			
		/// <summary>
		/// OnFadeIn and OnFadeOut call each other from sequence completions, so the cycle never
		/// stops. With fadeTime 2 and waitTime 1, the image fades in over 2 s and the fade out
		/// starts at 3 s. The fade out ends at 5 s and the next fade in begins, giving a 5 s
		/// period.
		/// </summary>
		private void OnFadeIn(Image image, float fadeTime, float waitTime)
		{
			image.DOFade(1f, fadeTime);
			var sequence = DOTween.Sequence();
			sequence.AppendInterval (fadeTime + waitTime)
				.OnComplete (() => {
					OnFadeOut (image, fadeTime, waitTime);
				});
			sequence.Play ();
		}

		private void OnFadeOut(Image image, float fadeTime, float waitTime)
		{
			image.DOFade(0f, fadeTime);
			var sequence = DOTween.Sequence();
			sequence.AppendInterval (fadeTime)
				.OnComplete (() => {
					OnFadeIn (image, fadeTime, waitTime);
				});
			sequence.Play ();
		}

		private void ClosePopupCallback()
		{
			this.touchBlockPanel.GetComponent<Image> ().color = new Color (0, 0, 0, 0);
			this.touchBlockPanel.GetComponent<Image> ().raycastTarget = false;
		}
		/// <summary>
		/// Overload matching the popup's int callback; the value is ignored.
		/// </summary>
		private void ClosePopupCallback(int num){
			this.ClosePopupCallback ();
		}

		/// <summary>
		/// The button shows only when active is true and requests exist. The count label is
		/// refreshed whenever requests exist, even when active is false.
		/// </summary>
		public void SetReliefButton(bool active){
			if (GameManager.Instance.GameData.raidHelpList.Count > 0) {
				eventCReliefButton.SetActive (active);
				// "{0:0}" formats the count as a whole number, e.g. 3 gives "3件".
				reliefNum.text = string.Format("{0:0}件", GameManager.Instance.GameData.raidHelpList.Count);
			} else {
				eventCReliefButton.SetActive (false);
			}
		}

		/// <summary>
		/// Resolves the detail type, chapter id and quest number for index and passes them to
		/// QuestDetailView. A negative index leaves id and questNo at 0 while the type is still
		/// mapped.
		/// </summary>
		private void RedrawDetailPanel(QuestType type, int index)
		{
			var id = 0;
			var questNo = 0;
			switch(type)
			{
			case QuestType.Scenario_Chapter:
				if (index >= 0) {
					id = map.GetChapterList () [index].mstChapterId;
				}
				break;
			case QuestType.Scenario_Stage:
				if (index >= 0) {
					id = map.GetChapter ().quest [index].mstChapterId;
					questNo = map.GetChapter ().quest [index].questNo;
				}
				break;
			case QuestType.Event_Chapter:
			case QuestType.Event_Stage:
				switch (eventType) {
				case EventType.DayWeek:
					var weekID = GameManager.Instance.WeekChapterType;
					switch (weekID)
					{
					case "01":
						type = QuestType.Weekly_Fire;
						break;
					case "02":
						type = QuestType.Weekly_Water;
						break;
					case "03":
						type = QuestType.Weekly_Leaf;
						break;
					case "04":
						type = QuestType.Weekly_Light;
						break;
					case "05":
						type = QuestType.Weekly_Dark;
						break;
					case "06":
					case "07":
					case "08":
						type = QuestType.Weekly_PowerUp;
						break;
					}
					if (index >= 0) {
						// Weekly and EventC lists are read from the end of the array, so index 0
						// is the last element; e.g. with 4 chapters, index 1 reads element 2.
						id = GameManager.Instance.GetCurrentWeekChapter () [GameManager.Instance.GetCurrentWeekChapter ().Length - 1 - index].quest [0].mstChapterId;
						questNo = GameManager.Instance.GetCurrentWeekChapter () [GameManager.Instance.GetCurrentWeekChapter ().Length - 1 - index].quest [0].questNo;
					}
					break;

				case EventType.Boost:
					type = QuestType.Event_Boost;
					break;

				case EventType.EventA:
					type = QuestType.Event_A;
					if (index >= 0) {
						// EventA only checks index's sign and always uses the first quest of its
						// one chapter.
						id = GameManager.Instance.EventAChapter ().quest [0].mstChapterId;
						questNo = GameManager.Instance.EventAChapter ().quest [0].questNo;
					}
					break;

				case EventType.EventB:
					type = QuestType.Event_B;
					if (index >= 0) {
						// EventB, unlike the weekly and EventC lists, indexes from the front.
						id = GameManager.Instance.EventBChapter () [index].quest [0].mstChapterId;
						questNo = GameManager.Instance.EventBChapter () [index].quest [0].questNo;
					}
					break;

				case EventType.EventC:
					type = QuestType.Event_C;
					if (index >= 0) {
						id = GameManager.Instance.EventCChapter () [GameManager.Instance.EventCChapter ().Length - 1 - index].quest [0].mstChapterId;
						questNo = GameManager.Instance.EventCChapter () [GameManager.Instance.EventCChapter ().Length - 1 - index].quest [0].questNo;
					}
					break;

				}
				break;
			}
			this.questDetailView.GetComponent<QuestDetailView> ().SetDetail (type, id, questNo);
		}
	}
}
