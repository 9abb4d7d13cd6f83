/*
 * Provides small event-screen UI components that store a selection or callbacks and pass taps on
 * to them. The list controllers record the tapped row and notify a click callback. On the decide
 * button they pass the row to their callback only when the row is in range. Every popup that
 * closes destroys its own GameObject before calling its close callback. Reward names come from
 * RewardIcon.GetName, which EventARewards also uses for its lines.
 */
using System;
using System.Collections.Generic;
using Circle.Common.SCWeb;
using Circle.Data;
using TMPro;
using UnityEngine;

namespace Circle
{
	/// <summary>
	/// イベントページのクエスト一覧。行をタップして選び、決定で callback(行, 名前) を呼ぶ
	/// </summary>
	public class QuestListController : MonoBehaviour
	{
		public TextMeshProUGUI listText;

		QuestType type;
		string questName = string.Empty;
		int count;
		int selected;
		/// <summary>
		/// Holds one bool per row, refilled with true by SetList. SetActiveList turns single rows
		/// off so that OnClickDeside ignores them.
		/// </summary>
		readonly List<bool> active = new List<bool>();
		Action<int, string> callback;
		Action clickCallback;
		Action<RaidType, int> changeCallback;
		/// <summary>
		/// Starts at -1, so no row index matches until SetChangeCallback sets one.
		/// </summary>
		int changeIndex = -1;

		public void SetList(QuestType type, string questName, int count, Action<int, string> callback)
		{
			this.type = type;
			this.questName = questName;
			this.count = count;
			this.callback = callback;
			selected = 0;
			active.Clear();
			for (int i = 0; i < count; i++)
			{
				active.Add(true);
			}
			// The header shows the type, the name and the row count; 3 rows end in "3件".
			listText.text = string.Format("{0} {1} {2}件", type, questName, count);
		}

		public void SetClickCallback(Action callback)
		{
			clickCallback = callback;
		}

		public void SetActiveList(int index, bool isActive)
		{
			// index must be below the count given to SetList, or the list indexer throws
			// ArgumentOutOfRangeException.
			active[index] = isActive;
		}

		// 救援の出ている行をタップすると、その行のレイドを開く
		public void SetChangeCallback(Action<RaidType, int> callback, int index)
		{
			changeCallback = callback;
			changeIndex = index;
		}

		public void Open()
		{
			gameObject.SetActive(true);
			// Opening the list resets the selection to the first row.
			selected = 0;
		}

		// 行のボタン
		public void OnClickQuest(int index)
		{
			selected = index;
			if (clickCallback != null)
			{
				clickCallback();
			}
			// The raid callback fires in addition to the click callback, and always passes
			// RaidType.User.
			if (index == changeIndex && changeCallback != null)
			{
				changeCallback(RaidType.User, index);
			}
		}

		public void OnClickDeside()
		{
			// selected comes from taps and can exceed count. Checking it first keeps
			// active[selected] in range, because && stops at the first false.
			if (selected < count && active[selected] && callback != null)
			{
				callback(selected, questName);
			}
		}
	}

	/// <summary>
	/// イベントCの救援一覧 (GameData.raidHelpList)。行をタップして選び、決定で callback(Relief, 行) を呼ぶ
	/// </summary>
	public class ReliefListController : MonoBehaviour
	{
		public TextMeshProUGUI listText;

		int selected;
		Action<RaidType, int> callback;
		Action clickCallback;

		public void SetList(Action<RaidType, int> callback)
		{
			this.callback = callback;
			selected = 0;
			// The count is read when SetList runs; later changes to raidHelpList do not update
			// this text.
			listText.text = string.Format("救援 {0}件", GameManager.Instance.GameData.raidHelpList.Count);
		}

		public void SetClickCallback(Action callback)
		{
			clickCallback = callback;
		}

		public void OnClickRelief(int index)
		{
			selected = index;
			if (clickCallback != null)
			{
				clickCallback();
			}
		}

		public void OnClickDeside()
		{
			// Checks against the list's count at decide time, so a row past the end of the current
			// list does nothing.
			if (selected < GameManager.Instance.GameData.raidHelpList.Count && callback != null)
			{
				callback(RaidType.Relief, selected);
			}
		}
	}

	/// <summary>
	/// 選んだクエストの詳細パネル
	/// </summary>
	public class QuestDetailView : MonoBehaviour
	{
		public EventStagePanel stagePanel;
		/// <summary>
		/// The three OnOpen handlers set this to record which event C screen was opened last.
		/// </summary>
		public EventCType eventCType;

		public void OnOpenEventCTop() { eventCType = EventCType.Top; }
		public void OnOpenEventCSelect() { eventCType = EventCType.Select; }
		public void OnOpenEventCRelief() { eventCType = EventCType.Relief; }

		public void SetDetail(QuestType type, int chapterId, int questNo)
		{
			stagePanel.SetDetail(type, chapterId, questNo);
		}
	}

	/// <summary>
	/// 救援依頼ポップアップ: 送らない / 全体へ / フレンドへ。押すと閉じる
	/// </summary>
	public class ReliefRequest : MonoBehaviour
	{
		/// <summary>
		/// Any of these callbacks may stay null; Close checks before calling one.
		/// </summary>
		Action sendNothing, sendAll, sendFriend;

		public void SetSendNothing(Action callback) { sendNothing = callback; }
		public void SetSendAll(Action callback) { sendAll = callback; }
		public void SetSendFriend(Action callback) { sendFriend = callback; }

		public void OnClickNothing() { Close(sendNothing); }
		public void OnClickAll() { Close(sendAll); }
		public void OnClickFriend() { Close(sendFriend); }

		void Close(Action callback)
		{
			// Unity defers Destroy until the end of the frame, so the callback still runs while
			// this object exists.
			Destroy(gameObject);
			if (callback != null)
			{
				callback();
			}
		}
	}

	/// <summary>
	/// ブースターチケット選択ポップアップ
	/// </summary>
	public class BoostTicketSelectPopup : MonoBehaviour
	{
		// 今のクエストで使えるブースターか
		public static bool IsValidBooster(BoosterTicketID ticketId)
		{
			// None is rejected first; any other ticket must appear by its int value in
			// questData.userBoosterQuestEnableIds.
			return ticketId != BoosterTicketID.None && GameManager.Instance.GameData.questData.userBoosterQuestEnableIds.Contains((int)ticketId);
		}
	}

	/// <summary>
	/// ブースターチケットのボタン
	/// </summary>
	public class BoostTicketButtonFrame : MonoBehaviour
	{
		public BoosterTicketID ticketId, coupleTicketId;

		public void Setup(BoosterTicketID ticketId, BoosterTicketID coupleTicketId)
		{
			this.ticketId = ticketId;
			this.coupleTicketId = coupleTicketId;
		}

		public void ShowButton() { gameObject.SetActive(true); }
		public void HideButton() { gameObject.SetActive(false); }
	}

	/// <summary>
	/// 報酬アイコン: 報酬の名前と数を表示する。null なら報酬なし
	/// </summary>
	public class RewardIcon : MonoBehaviour
	{
		public TextMeshProUGUI label;

		public void InitRewardIcon(GetRewardList reward, bool isShowCount, Action onClick = null, GameObject detailParent = null, TextMeshProUGUI nameText = null, bool isShowFrame = true, bool isStage = false)
		{
			if (reward == null)
			{
				label.text = string.Empty;
				return;
			}
			// With isShowCount, a reward named X with value 3 shows "X×3".
			label.text = isShowCount ? string.Format("{0}×{1}", GetName(reward), reward.rewardValue) : GetName(reward);
		}

		public static string GetName(GetRewardList reward)
		{
			// Checked in the order gameMoney, supply, then realMoneyName, so a reward that has
			// both objects shows the game-money name.
			if (reward.gameMoney != null)
			{
				return reward.gameMoney.name;
			}
			if (reward.supply != null)
			{
				return reward.supply.name;
			}
			return reward.realMoneyName;
		}
	}

	/// <summary>
	/// ユニット交換ポップアップ。交換できるときだけ ShopBuy を送る
	/// </summary>
	public class UnitExchange : MonoBehaviour
	{
		ComcommodityList item;
		Action onClose;
		bool canExchange;

		public void SetUnitData(GameObject parent, ComcommodityList item, Action onClose)
		{
			this.item = item;
			this.onClose = onClose;
		}

		public void SetCanExchange(bool canExchange)
		{
			this.canExchange = canExchange;
		}

		public void OnClickExchange()
		{
			// Until SetCanExchange(true) is called, a tap does nothing. When ShopBuy calls back,
			// the popup closes itself.
			if (canExchange)
			{
				NetworkSCWebManager.Instance.ShopBuy(item.id, req => OnClickClose());
			}
		}

		public void OnClickClose()
		{
			Destroy(gameObject);
			// onClose is called without a null check, so SetUnitData must have set it first.
			onClose();
		}
	}

	/// <summary>
	/// イベントAのスコア報酬一覧ポップアップ
	/// </summary>
	public class EventARewards : MonoBehaviour
	{
		public TextMeshProUGUI listText;
		Action onClose;

		public void SetRewards(Action onClose)
		{
			this.onClose = onClose;
			var lines = new List<string>();
			foreach (var reward in GameManager.Instance.GameData.eventAScoreRewardList)
			{
				// Each line is a score followed by comma-joined reward names, for example "500Pt:
				// A, B".
				lines.Add(string.Format("{0}Pt: {1}", reward.score, string.Join(", ", reward.rewards.ConvertAll(RewardIcon.GetName).ToArray())));
			}
			listText.text = string.Join("\n", lines.ToArray());
		}

		public void OnClickClose()
		{
			Destroy(gameObject);
			onClose();
		}
	}

	/// <summary>
	/// イベントAのポイント交換所: eventAExchangeList の商品を一行ずつ並べる
	/// </summary>
	public class EventPointExchange : MonoBehaviour
	{
		public ExchangeItem itemPrefab;
		public Transform content;
		Action onClose;

		public void SetExchangeItem(Action onClose)
		{
			this.onClose = onClose;
			foreach (var item in GameManager.Instance.GameData.eventAExchangeList)
			{
				// Instantiate clones the prefab's GameObject. SetParent with worldPositionStays
				// false keeps the prefab's local layout under content.
				var row = Instantiate(itemPrefab.gameObject);
				// Rows are named by item id; item 12 becomes "Item12".
				row.name = "Item" + item.id;
				row.transform.SetParent(content, false);
				// Each row receives this popup's GameObject together with its item.
				row.GetComponent<ExchangeItem>().SetList(gameObject, item);
			}
		}

		public void OnClickClose()
		{
			Destroy(gameObject);
			onClose();
		}
	}
}
