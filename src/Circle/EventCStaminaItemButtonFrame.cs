/*
 * Fills one item slot in the booster ticket popup with a supply item's icon, name and owned count,
 * and lets the button be pressed only while at least one is owned. Setup reads the supply master
 * and the user's supply list through GameManager. If either lookup fails, it builds fallback data
 * so the texts are still filled. A missing list entry counts as zero owned and disables the
 * button.
 */
using UnityEngine;
using UnityEngine.UI;

using TMPro;

namespace Circle
{
	/// <summary>
	/// 各種ブースターチケット選択ポップアップ内のアイテム選択枠
	/// </summary>
	public class EventCStaminaItemButtonFrame : MonoBehaviour {
		public Image itemIcomImage;
		public TextMeshProUGUI itemNameText;
		public TextMeshProUGUI countValueText;

		/// <summary>
		/// Owned counts above this are displayed as this value.
		/// </summary>
		public const int MaxDisplayValue = 999;
		/// <summary>
		/// Argument 0 is the count, shown as coloured rich text; argument 1 is the unit suffix.
		/// </summary>
		private const string valueFormat = "所持数<color=#cb2f2f>{0}</color>{1}";
		private const string suuplyItemUnit = "個";		// 所持アイテム数の単位

		// キャッシュ
		private Button cachedButton = null;

		// プロパティ
		public Button CachedButton {
			// If the object has no Button, every read calls GetComponent again and gets null,
			// which EnableButton and DisableButton check for.
			get {
				if (cachedButton == null) {
					cachedButton = GetComponent<Button>();
				}
				return cachedButton;
			}
		}

		/// <summary>
		/// 選択数が変更通知
		/// </summary>
		public void OnUpdateCountValue(int supplyId) {
		}
		
		public void EnableButton() {
			if (CachedButton != null) {
				CachedButton.interactable = true;
			}
		}
		public void DisableButton() {
			if (CachedButton != null) {
				CachedButton.interactable = false;
			}
		}

		// =====================================
		// メソッド
		// =====================================
		public void Setup(int supplyId) {
			// アイテムアイコン
			SetupItemIconImage(supplyId);

			// アイテム情報
			Data.ItemSupplyMaster.SupplyInfo supplyInfo = GameManager.Instance.ItemSupplyMaster.GetItemSupply(supplyId);

			// アイテムを仮で作成してみる
			if (supplyInfo == null) {
				// When the master has no entry, ids 20 and 2 get built-in names; any other id gets
				// an error placeholder with Id 0.
				if (supplyId == 20) {
					supplyInfo = new Data.ItemSupplyMaster.SupplyInfo
					{
						Id = 20,
						Name = "討伐スタミナ回復薬[1回復]",
						Comment = "討伐スタミナを1回復します(最大値を超えて回復できます)"
					};
				} else if (supplyId == 2) {
					supplyInfo = new Data.ItemSupplyMaster.SupplyInfo
					{
						Id = 2,
						Name = "討伐スタミナ回復薬[全回復]",
						Comment = "討伐スタミナを1回復します(最大値を超えて回復できます)"
					};
				} else {
					supplyInfo = new Data.ItemSupplyMaster.SupplyInfo
					{
						Id = 0,
						Name = "エラー",
						Comment = "エラー"
					};
				}
			}
			
			Data.SupplyList supplyList = GetSupplyList(supplyId);
			if (supplyList == null) {
				// No entry in the user's list means the slot shows zero owned and the button ends
				// up disabled.
				supplyList = new Data.SupplyList
				{
					id = 0,
					name = "エラー",
					currentValue = 0
				};
			}

			// アイテム名
			SetupItemNameText(supplyInfo.Name);
			// 所持アイテム数
			SetupItemCountText(supplyList.currentValue, suuplyItemUnit);

			// ボタンの有効無効切替
			SetupButtonStatus(supplyList.currentValue);
		}

		// アイテムアイコン画像セットアップ
		private void SetupItemIconImage(int supplyId) {
			if (itemIcomImage != null) {
				Sprite icon = GameManager.Instance.ItemSupplyIconImageMaster.GetImage(supplyId);
				// Without an icon for the id, the Image keeps whatever sprite it already had.
				if (icon != null) {
					itemIcomImage.sprite = icon;
				}
			} else {
				Debug.LogWarning("not set");
			}
		}
		// テキスト:アイテム名
		private void SetupItemNameText(string itemName) {
			if (itemNameText != null) {
				itemNameText.text = itemName;
			} else {
				Debug.LogWarning("not set");
			}
		}
		// テキスト:所持アイテム数
		private void SetupItemCountText(int itemCount, string unitName) {
			if (countValueText != null) {
				System.Text.StringBuilder builder = new System.Text.StringBuilder(64);
				// For example, 1500 owned is displayed as 999 followed by the unit.
				if (itemCount > MaxDisplayValue) {
					itemCount = MaxDisplayValue;
				}
				builder.AppendFormat(valueFormat, itemCount, unitName);
				countValueText.text = builder.ToString();
			} else {
				Debug.LogWarning("not set");
			}
		}

		// 該当のアイテムサプライを取得
		private Data.SupplyList GetSupplyList(int supplyId) {
			// Takes the first entry whose id matches and returns that list element itself.
			int index = GameManager.Instance.GameData.userSupplyList.FindIndex(item => item.id == supplyId);
			if (index < 0) {
				Debug.LogWarningFormat("not found:{0}", supplyId);
				return null;
			} else {
				return GameManager.Instance.GameData.userSupplyList[index];
			}
		}

		private void SetupButtonStatus(int currentValue) {
			// Zero or negative counts disable the button.
			if (currentValue > 0) {
				EnableButton();
			} else {
				DisableButton();
			}
		}
	}
}
