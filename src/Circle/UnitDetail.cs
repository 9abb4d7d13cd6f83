/*
 * Fills the unit detail view from a user unit and its master name. On close it hides itself, pops
 * the back-button stack and reports the id of the unit shown. Static helpers build the TextMeshPro
 * color tags used for the level cap.
 */
using System;
using UnityEngine;
using TMPro;
using Circle.Data;

namespace Circle
{
	/// <summary>
	/// ユニットの詳細表示（データの Circle.Data.UnitDetail とは別）。閉じると閉じたユニットIDでコールバックする
	/// </summary>
	public class UnitDetail : MonoBehaviour
	{
		// 属性ごとの特効の名前（属性1が先頭）
		public static string[] UnitTokkouElement = new string[] { "火属性", "水属性", "木属性", "光属性", "闇属性" };

		public GameObject objTextName;
		public GameObject objTextLevel;
		public GameObject objTextHp;
		public GameObject objTextAtk;
		public GameObject objTextKyomei;

		Action<int> callbackClose;
		bool flickFlag = true;
		int unitId;

		public static string AppendColorTag(string text, string color)
		{
			// For example, ("60", "#f2ff60") gives <color=#f2ff60>60</color>, which TextMeshPro
			// renders as rich text.
			return "<color=" + color + ">" + text + "</color>";
		}

		// 上限解放の回数ほど色を変える
		public static string GetColorByLevelMaxExtend(int levelMaxExtend)
		{
			// 0 or less gives #ffffff, 1 to 3 gives #f2ff60, and 4 or more gives #ff9a3c.
			return levelMaxExtend <= 0 ? "#ffffff" : levelMaxExtend < 4 ? "#f2ff60" : "#ff9a3c";
		}

		public void SetCallbackClose(Action<int> callback)
		{
			callbackClose = callback;
		}

		// 左右のフリックでユニットを送るかどうか
		public void SetFlickFlag(bool flag)
		{
			flickFlag = flag;
		}

		public void SetUnitDetail(UserUnitList unit, bool flick, string se)
		{
			unitId = unit.id;
			// The flick argument overrides any earlier SetFlickFlag.
			flickFlag = flick;
			SoundManager.Instance.Play(se);
			gameObject.SetActive(true);
			objTextName.GetComponent<TextMeshProUGUI>().text = GameManager.Instance.UnitMaster.GetUnit(unit.id).Name;
			// With level 40, cap 60 and two cap releases, this shows 40/ followed by 60 tagged
			// #f2ff60.
			objTextLevel.GetComponent<TextMeshProUGUI>().text = unit.unitLevel + "/" + AppendColorTag(unit.unitLevelMax.ToString(), GetColorByLevelMaxExtend(unit.cardLevelMaxExtend));
			objTextHp.GetComponent<TextMeshProUGUI>().text = unit.life.ToString();
			objTextAtk.GetComponent<TextMeshProUGUI>().text = unit.power.ToString();
			objTextKyomei.GetComponent<TextMeshProUGUI>().text = "+" + unit.reinforceCount;
		}

		public void ButtonClose()
		{
			SoundManager.Instance.Play("se_cancel_01");
			gameObject.SetActive(false);
			BackButtonManager.Pop();
			if (callbackClose != null)
				callbackClose(unitId);
		}
	}
}
