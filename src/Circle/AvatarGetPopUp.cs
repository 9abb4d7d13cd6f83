/*
 * Lists the rewards that came with an action, one "name ×value" line each. An empty list runs the
 * callback at once and the popup never shows. Otherwise the callback is stored and runs when
 * ButtonClose hides the popup.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using Circle.Data;

namespace Circle
{
	/// <summary>
	/// 強化・共鳴で一緒に手に入ったものを並べるポップアップ。何もなければすぐにコールバックする
	/// </summary>
	public class AvatarGetPopUp : MonoBehaviour
	{
		public GameObject objTextList;

		/// <summary>
		/// This is set only on the non-empty path, so ButtonClose relies on a non-empty
		/// SetAvatarGetPopUp call having come first.
		/// </summary>
		Action callbackClose;

		public void SetAvatarGetPopUp(List<GetRewardList> getResults, int type, GameObject objAvatarDetail, GameObject objMenu, Action callback)
		{
			if (getResults.Count == 0)
			{
				callback();
				return;
			}
			callbackClose = callback;
			var lines = new List<string>();
			foreach (var reward in getResults)
			{
				// The name comes from gameMoney first, then avatarItem, and otherwise the fixed
				// label plus the type number. For example, a type 2 reward with neither object and
				// value 300 shows the label, "2" and " ×300".
				lines.Add((reward.gameMoney != null ? reward.gameMoney.name : reward.avatarItem != null ? reward.avatarItem.name : "報酬" + reward.type) + " ×" + reward.rewardValue);
			}
			gameObject.SetActive(true);
			SoundManager.Instance.Play("se_popup_02");
			objTextList.GetComponent<TextMeshProUGUI>().text = string.Join("\n", lines.ToArray());
		}

		public void ButtonClose()
		{
			SoundManager.Instance.Play("se_cancel_01");
			gameObject.SetActive(false);
			callbackClose();
		}
	}
}
