/*
 * Help dialog: Setup fills in the title and text, Open shows it, and the close button hands
 * control back through the stored callback.
 */
using System;
using TMPro;
using UnityEngine;

namespace Circle
{
	/// <summary>
	/// 初回のガチャバトルの説明ダイアログ。閉じるボタンで閉じる
	/// </summary>
	public class GachaBattleWhatIs : MonoBehaviour
	{
		[SerializeField] TextMeshProUGUI titleText;
		[SerializeField] TextMeshProUGUI contentsText;

		Action actionClosed;

		public void Setup(string title, string contents)
		{
			titleText.text = title;
			// Each <r> marker in the text becomes a line break.
			contentsText.text = contents.Replace("<r>", "\n");
		}

		public void Open(Action onClosed)
		{
			actionClosed = onClosed;
			gameObject.SetActive(true);
			SoundManager.Instance.Play("se_popup_03");
		}

		/// <summary>
		/// 閉じるボタン
		/// </summary>
		public void OnClickCloseButton()
		{
			// The callback is cleared before it is called, so repeated clicks play the sound and
			// run it only once per Open.
			var action = actionClosed;
			actionClosed = null;
			if (action != null) {
				SoundManager.Instance.Play("se_ok_03");
				action();
			}
		}
	}
}
