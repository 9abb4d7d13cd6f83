/*
 * Fills one result cell for a unit. Setup stores the UnitDetail and the sold flag and derives the
 * new, lock and reinforced flags from the detail. It then writes the unit's name, icon, marks and
 * status through the private setters in turn. The name comes from GameManager's UnitMaster and the
 * icon from UnitIconImageMaster, both looked up by mstUnitId. Each setter checks its inspector
 * reference and logs a warning instead of failing when that reference is unassigned.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Circle
{
	public class SimpleGachaResultUnitFrame : MonoBehaviour
	{
		public TMPro.TextMeshProUGUI nameLabelText = null;
		public Image iconImage = null;
		public Image newImage = null;
		public Image lockImage = null;
		public TMPro.TextMeshProUGUI reinforceLabelText = null;

		Data.UnitDetail detail = null;
		Action<GachaRoot.UnitDetailParam> actionDetailPopup = null;
		bool isNewMark = false;
		bool isLockMark = false;
		bool isReinforced = false;
		bool isSold = false;

		public void OnLongPressUnitIcon()
		{
		}

        /// <summary>
        /// UI設定を行う
        /// </summary>
        /// <param name="detail"></param>
        public void Setup(Data.UnitDetail detail, bool isSold, Action<GachaRoot.UnitDetailParam> actionDetailPopup)
        {
			this.detail = detail;
			this.actionDetailPopup = actionDetailPopup;
			// The detail must be non-null, because its fields are read before any check.
			this.isNewMark = detail.firstFlg;
			// Any nonzero favoriteFlg counts as locked.
			this.isLockMark = detail.favoriteFlg != 0;
			// For example, an addReinforceCount of 1 marks the unit as reinforced, while 0 does
			// not.
			this.isReinforced = (detail.addReinforceCount > 0);
			this.isSold = isSold;

			// ユニット名を表示する
			var unit = GameManager.Instance.UnitMaster.GetUnit(this.detail.mstUnitId);

            SetNameLabel(unit.Name);
			SetIconImage();
			SetNewMark();
			SetLockMark();
			SetReinforcedOrSoldStatus();
        }

		private void SetNameLabel(string unitName)
		{
			if(nameLabelText != null)
			{
				nameLabelText.text =unitName;
			}
            else
            {
                Debug.LogWarning("not found NameLabel");
			}
		}

		private void SetIconImage()
		{
			if (iconImage != null)
			{
				iconImage.sprite = GameManager.Instance.UnitIconImageMaster.GetImage(this.detail.mstUnitId);
			}
			else
			{
				Debug.LogWarningFormat("not found iconImage : {0}", this.detail.mstUnitId);
			}
		}

		private void SetNewMark()
		{
            if (newImage != null)
            {
				newImage.gameObject.SetActive(isNewMark);
            }
            else
            {
                Debug.LogWarning("not found newMark");
            }
		}

		private void SetLockMark()
		{
			if (lockImage != null)
			{
                lockImage.gameObject.SetActive(isLockMark);
            }
            else
            {
                Debug.LogWarning("not found lockmark");
            }
		}

		private void SetReinforcedOrSoldStatus()
		{
            // 表示ステータス(文字)の更新
            if ((reinforceLabelText != null) && (iconImage != null))
            {
				// When neither flag is set, the label is hidden and the icon is shown in white. If
				// either reference is missing, the whole status update is skipped.
				var useGray = (isSold || isReinforced);
				reinforceLabelText.gameObject.SetActive(useGray);

                // アイコンの表示ステータスを変更する
                if (useGray)
                {
					SetupReinforcedLabelText();

					iconImage.color = Color.gray;
                }
                else
                {
					iconImage.color = Color.white;
                }
            }
            else
            {
                Debug.LogWarning("not found reinforceLabelText");
            }
		}

		private void SetupReinforcedLabelText()
		{
			// This order matters: isSold is checked after isReinforced, so when both are true the
			// red 売却済み overrides the orange 共鳴済み. A unit that is only reinforced keeps the orange
			// 250, 169, 71.
			var message = string.Empty;
			var color = new Color32(250, 169, 71, 255);
			if(isReinforced)
			{
				message = "共鳴済み";
            }
			if(isSold)
			{
				message = "売却済み";
				color = new Color32(255, 0, 0, 255);
			}

			reinforceLabelText.text = message;
			reinforceLabelText.faceColor = color;
		}

	}
}
