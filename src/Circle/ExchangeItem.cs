/*
 * Runs one shop row: it shows a commodity's icon, name, price and remaining stock, and lets the
 * player exchange it. SetList fills the row and picks one of two click handlers based on the first
 * reward's type. The unit path opens a separate popup. The item path asks for confirmation, sends
 * a buy request, then reports the outcome. Both paths hide the parent panel while working and show
 * it again when they finish, calling the shared callback.
 */
using TMPro;
using Circle.Common.SCWeb;
using UnityEngine.Events;
using UnityEngine.UI;
using Circle.Data;
using UnityEngine;
using Circle.Common;
using System;

namespace Circle
{
	public class ExchangeItem : MonoBehaviour
	{
		public RewardIcon icon;

		public TextMeshProUGUI itemName;

		public TextMeshProUGUI itemPrice;

		public TextMeshProUGUI itemLimitNum;

		public TextMeshProUGUI itemExchangeNum;

		public Button exchangeButton;

		public GameObject exchangeUnitPopup;

		private ComcommodityList itemInfo;

		private GameObject parentPanel;

		private Action callback;

		private bool canExchange = true;

		public void SetList(GameObject parent, ComcommodityList item, Action onCloseCallback = null)
		{
			// The callback is reassigned before SetExchangeLimit is combined into it, so repeated
			// calls do not pile up handlers. A null onCloseCallback leaves just SetExchangeLimit
			// in it.
			callback = onCloseCallback;
			parentPanel = parent;
			itemInfo = item;
			icon.InitRewardIcon(item.gettables[0], false, null, null, null, true, false);
			itemName.text = item.name;
			itemPrice.text = $"{item.payable.rewardValue:#,##0}";
			SetExchangeLimit();
			callback = (Action)Delegate.Combine(callback, new Action(SetExchangeLimit));
			// Clearing listeners first stops a reused row from firing several exchange handlers on
			// one click.
			exchangeButton.onClick.RemoveAllListeners();
			switch (item.gettables[0].type)
			{
			case 5:
				exchangeButton.onClick.AddListener(OnClickUnitExchange);
				break;
			default:
				exchangeButton.onClick.AddListener(OnClickItemExchange);
				break;
			}
		}

		public void SetExchangeLimit()
		{
			// Remaining stock is stock minus the count already exchanged. For example, stock 10,
			// count 3, balance 500 and price 300 give canExchange true, a limit of "7" and an
			// exchanged count of "3".
			int num = GameManager.Instance.GameData.shopCommodityCountList[itemInfo.id].currentCount;
			int currentValue = GameData.GetGameMoney(itemInfo.payable.gameMoney.id).currentValue;
			if (itemInfo.stock - num > 0 && currentValue >= itemInfo.payable.rewardValue)
			{
				canExchange = true;
				itemLimitNum.text = (itemInfo.stock - num).ToString();
				itemExchangeNum.text = num.ToString();
				return;
			}
			canExchange = false;
			// A non-positive remainder, including a count above stock, shows as "0" and never as a
			// negative number.
			if (itemInfo.stock - num <= 0)
			{
				itemLimitNum.text = "0";
			}
			else
			{
				itemLimitNum.text = (itemInfo.stock - num).ToString();
			}
			itemExchangeNum.text = num.ToString();
		}

		public void OnClickUnitExchange()
		{
			GameObject gameObject = UnityEngine.Object.Instantiate(exchangeUnitPopup);
			gameObject.transform.SetParent(GameObject.Find("TouchBlockPanel").transform.parent);
			gameObject.transform.localScale = Vector3.one;
			gameObject.transform.localPosition = Vector3.zero;
			parentPanel.SetActive(false);
			// The close delegate restores the panel, runs the callback (which already includes
			// SetExchangeLimit), and then recounts once more.
			gameObject.GetComponent<UnitExchange>().SetUnitData(parentPanel, itemInfo, delegate
			{
				parentPanel.SetActive(true);
				callback();
				SetExchangeLimit();
			});
			gameObject.GetComponent<UnitExchange>().SetCanExchange(canExchange);
		}

		public void OnClickItemExchange()
		{
			parentPanel.SetActive(false);
			SoundManager.Instance.Play("se_popup_02");
			PopupManager.Instance.ShowPopupYesNo("交換確認", $"「{itemInfo.name}」を\n{GameData.GetGameMoney(itemInfo.payable.gameMoney.id).name}pt <color=#cb2f2fff>{$"{itemInfo.payable.rewardValue:#,##0}"}</color> で交換しますか？", CallbackExchange, !canExchange);
		}

		public void CallbackExchange(int result)
		{
			// Only a result of 1 sends the buy request. Any other result restores the panel at
			// once.
			if (result == 1)
			{
				NetworkSCWebManager.Instance.ShopBuy(itemInfo.id, OnCompleteItemConfirmPopUp);
				return;
			}
			parentPanel.SetActive(true);
			SoundManager.Instance.Play("se_cancel_01");
		}

		public void OnEndItemListRefresh(NwSCWebRequestBase req)
		{
			callback();
			parentPanel.SetActive(true);
		}

		public void OnReceiveItem(int result)
		{
			SoundManager.Instance.Play("se_cancel_01");
			PopupManager.ShowNowLoading(true);
			// The four refreshes run one after another, each starting in the previous one's
			// completion. The loading indicator is cleared and the panel restored only after the
			// quest refresh returns.
			NetworkSCWebManager.Instance.ShopRefresh(delegate
			{
				NetworkSCWebManager.Instance.SupplyRefresh(delegate
				{
					NetworkSCWebManager.Instance.MoneyRefresh(delegate
					{
						NetworkSCWebManager.Instance.QuestRefresh(delegate(NwSCWebRequestBase req)
						{
							PopupManager.ShowNowLoading(false);
							OnEndItemListRefresh(req);
						});
					});
				});
			});
		}

		private void OnCompleteItemConfirmPopUp(NwSCWebRequestBase req)
		{
			if (req.ErrorCode == NetworkSCWebError.ShortageValue)
			{
				PopupManager.Instance.ShowPopupYes(string.Empty, GameData.GetGameMoney(itemInfo.payable.gameMoney.id).name + "ptが足りません", OnReceiveItem);
				SoundManager.Instance.Play("se_popup_01");
			}
			else if (req.ErrorCode == NetworkSCWebError.NoError)
			{
				// On success the price is deducted from the local balance straight away. Every
				// branch then ends in OnReceiveItem, so the data is refreshed whatever the
				// outcome.
				GameData.GetGameMoney(itemInfo.payable.gameMoney.id).currentValue -= itemInfo.payable.rewardValue;
				SoundManager.Instance.Play("se_popup_02");
				PopupManager.Instance.ShowPopupYes("交換完了", $"「{itemInfo.name}」を\n交換し、獲得致しました！", OnReceiveItem);
			}
			else
			{
				PopupManager.Instance.ShowPopupYes("エラー", "交換できませんでした", OnReceiveItem);
				SoundManager.Instance.Play("se_popup_01");
				Debug.Log("交換できませんでした。");
			}
		}
	}
}
