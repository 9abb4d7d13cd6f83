/*
 * Sets up a booster ticket button frame for an event. It passes both ticket ids to the inner
 * button frame and hides the caution text. It then shows the button only for EventC with a ticket
 * that BoostTicketSelectPopup.IsValidBooster accepts, and hides it otherwise. A missing
 * buttonFrame is only logged.
 */
using UnityEngine;
using UnityEngine.UI;

using TMPro;

namespace Circle
{
	public class EventBoostTicketButtonFrame : MonoBehaviour {
		public BoostTicketButtonFrame buttonFrame;
		public TextMeshProUGUI cautionText;

		// =====================================
		// メソッド
		// =====================================
		public void Setup(EventType eventType, Data.BoosterTicketID ticketId, Data.BoosterTicketID coupleTicketId) {
			SetupButtonFrame(ticketId, coupleTicketId);
			HideCautionText();

			// チケットIDに応じて表示非表示を決定
			SetupButtonFrameStatus(eventType, ticketId);
		}

		// ボタンのセットアップ
		private void SetupButtonFrame(Data.BoosterTicketID ticketId, Data.BoosterTicketID coupleTicketId) {
			if (buttonFrame != null) {
				buttonFrame.Setup(ticketId, coupleTicketId);
			} else {
				Debug.LogWarningFormat("not set buttonFrame:{0}", ticketId);
			}
		}

		// ボタンの表示状態
		private void SetupButtonFrameStatus(EventType eventType, Data.BoosterTicketID ticketId) {
			if (buttonFrame != null) {
				// Any other event type hides the button even for a valid ticket; coupleTicketId
				// has no part in visibility.
				if (eventType == EventType.EventC && BoostTicketSelectPopup.IsValidBooster(ticketId)) {
					buttonFrame.ShowButton();
				} else {
					buttonFrame.HideButton();
				}
			} else {
				Debug.LogWarning("not set buttonFrame");
			}
		}

		// ブーストの注意書きを非表示
		private void HideCautionText() {
			if (cautionText != null) {
				cautionText.gameObject.SetActive(false);
			}
		}
	}
}
