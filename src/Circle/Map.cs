/*
 * Opens event screens from the map. OpenEvent refreshes event data before setting up the event
 * page, and the page's selection callbacks lead to the event A or B map or to the raid stamina
 * popup. eventType is stored when the page opens and decides where OnSelectQuest goes next.
 * ScenarioEvent records which scenario plays and starts its BGM.
 */
using System;
using System.Linq;
using Circle.Common.SCWeb;
using Circle.Data;
using UnityEngine;

namespace Circle
{
	/// <summary>
	/// マップ画面。イベントページ(EventQuestController)とイベントA/Bのマップを開き、選ばれたクエストを受け取る
	/// </summary>
	public class Map : MonoBehaviour
	{
		public ScenarioEvent scenarioEvent;
		public EventQuestController eventQuestController;
		public SetEventA setEventA;
		public SetEventB setEventB;
		public EventCStaminaSelectPopup staminaSelectPopup;
		public EventCStaminaItemButtonFrame[] supplyFrames;
		public EventBoostTicketButtonFrame boostFrame;

		EventType eventType;

		// シナリオマップのチャプター一覧と選んだチャプター
		ChapterList[] chapterList = new ChapterList[0];
		ChapterList chapter = new ChapterList();

		public ChapterList[] GetChapterList() { return chapterList; }
		public ChapterList GetChapter() { return chapter; }

		/// <summary>
		/// イベント情報を取り直してからイベントページを開く。イベントCは救援の表示も行う
		/// </summary>
		public void OpenEvent(EventType type)
		{
			NetworkSCWebManager.Instance.EventRefresh(req =>
			{
				// On any refresh error the event page is left as it was.
				if (req.ErrorCode != NetworkSCWebError.NoError)
				{
					return;
				}
				// Stored before the page is set up, because OnSelectQuest switches on it.
				eventType = type;
				eventQuestController.ResetPanel();
				if (type == EventType.EventC)
				{
					eventQuestController.SetRaid(OnSelectRaid);
				}
				eventQuestController.SetEvent(type, this, OnSelectQuest);
			});
		}

		// 交換所の商品とポイントを取り直してからイベントAのマップを開く
		public void OpenEventA(int chapterId, int questNo)
		{
			// The map opens only after the shop refresh and then the money refresh have both
			// called back.
			NetworkSCWebManager.Instance.ShopRefresh(shop => NetworkSCWebManager.Instance.MoneyRefresh(money =>
			{
				setEventA.gameObject.SetActive(true);
				setEventA.SetDetail(chapterId, questNo);
			}));
		}

		public void OpenEventB(int chapterId, int questNo)
		{
			setEventB.gameObject.SetActive(true);
			setEventB.SetDetail(chapterId, questNo);
		}

		// イベントページの決定。イベントA/Bはマップへ、イベントCはスタミナ選択へ進む
		void OnSelectQuest(int index, string questName)
		{
			Debug.Log(string.Format("[map] {0} quest {1} {2}", eventType, index, questName));
			switch (eventType)
			{
			case EventType.EventA:
				var chapterA = GameManager.Instance.EventAChapter();
				// Event A always opens the first quest of its one chapter, whatever index was
				// picked.
				OpenEventA(chapterA.mstChapterId, chapterA.quest[0].questNo);
				break;
			case EventType.EventB:
				var chapterB = GameManager.Instance.EventBChapter()[index];
				OpenEventB(chapterB.mstChapterId, chapterB.quest[0].questNo);
				break;
			case EventType.EventC:
				var chapters = GameManager.Instance.EventCChapter();
				// The page's index counts from the end of the chapter array: with 5 chapters,
				// index 0 picks chapters[4].
				OpenRaidStamina(chapters[chapters.Length - 1 - index].mstChapterId);
				break;
			}
		}

		void OnSelectRaid(RaidType type, int index)
		{
			Debug.Log(string.Format("[map] raid {0} {1}", type, index));
			// A User raid is the player's own; any other type reads the help list at index.
			var raid = type == RaidType.User ? GameManager.Instance.GameData.userRaid : GameManager.Instance.GameData.raidHelpList[index].userRaid;
			OpenRaidStamina(raid.mstChapterId);
		}

		// 支給品を取り直してから討伐スタミナを選ぶ。スタミナがなければ 0 で挑む選択だけになる
		void OpenRaidStamina(int chapterId)
		{
			NetworkSCWebManager.Instance.SupplyRefresh(req => ShowRaidStamina(chapterId));
		}

		void ShowRaidStamina(int chapterId)
		{
			foreach (var frame in supplyFrames)
			{
				// The first supply frame is set up with 20 and every other frame with 2.
				frame.Setup(frame == supplyFrames[0] ? 20 : 2);
			}
			boostFrame.Setup(eventType, BoosterTicketID.None, BoosterTicketID.None);
			// With no action points left under key 2, the popup offers only the zero-stamina
			// choice.
			var mode = GameManager.Instance.GameData.GetCurrentActionPoint("2") > 0 ? EventCStaminaSelectPopup.SelectMode.Normal : EventCStaminaSelectPopup.SelectMode.ZeroStamina;
			staminaSelectPopup.Open(selected => Debug.Log("[map] raid stamina " + selected), mode, chapterId);
		}
	}

	/// <summary>
	/// イベントのシナリオを流す。シナリオの絵と台詞はアセットなので、ここでは BGM を流して再生を記録する
	/// </summary>
	public class ScenarioEvent : MonoBehaviour
	{
		public int playingScenarioId;

		public bool OpenScenarioEvent(int scenarioId, Action onEnd, string bgmId)
		{
			playingScenarioId = scenarioId;
			Debug.Log("[scenario] " + scenarioId);
			SoundManager.Instance.PlayBGM(bgmId);
			if (onEnd != null)
			{
				// onEnd runs immediately, before this method returns true.
				onEnd();
			}
			return true;
		}
	}
}
