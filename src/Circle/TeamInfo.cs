/*
 * Fills a popup with a player's name, level and unit slots from a PeopleDetail. On close it plays
 * a sound, runs the stored callback and destroys itself.
 */
using System;
using TMPro;
using UnityEngine;
using Circle.Data;

namespace Circle
{
	/// <summary>
	/// プレイヤーのチームの表示(名前、レベル、6体のユニット)。閉じるとコールバックして消える
	/// </summary>
	public class TeamInfo : MonoBehaviour
	{
		public TextMeshProUGUI userName;
		public TextMeshProUGUI userLevel;
		public TextMeshProUGUI[] units = new TextMeshProUGUI[6];

		Action closeCallback;

		public void SetTeamInfo(PeopleDetail detail, Action callback, bool friend)
		{
			closeCallback = callback;
			SoundManager.Instance.Play("se_popup_01");
			userName.text = detail.name;
			userLevel.text = string.Format("Lv.{0:0}", detail.userLevel);
			// detail.mstCardIds and detail.unitLevel need at least as many entries as units. A
			// slot whose id has no master unit is left blank.
			for (int i = 0; i < units.Length; i++)
			{
				var unit = GameManager.Instance.UnitMaster.GetUnit(detail.mstCardIds[i]);
				units[i].text = unit == null ? string.Empty : string.Format("{0} Lv.{1}", unit.Name, detail.unitLevel[i]);
			}
		}

		public void OnClickClose()
		{
			SoundManager.Instance.Play("se_cancel_01");
			// The callback is called without a null check, so SetTeamInfo must have set one first.
			// It runs before the object is destroyed.
			closeCallback();
			Destroy(gameObject);
		}
	}
}
