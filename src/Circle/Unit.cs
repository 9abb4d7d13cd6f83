/*
 * Builds the unit screen's list of the player's units and serves the custom, power-up and
 * resonance sub-screens. SceneInit turns each owned unit and its master entry into a UnitListParam
 * and records the unit's slot in each of eight teams. It then refreshes the power-up point count
 * and the new mark. The sub-screens look up those entries and call back here for button states,
 * scroll clamping, the new flag, effects and the open detail view. The list is rebuilt from
 * scratch, so it reflects later changes to game data only after SceneInit runs again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Circle.Common;
using Circle.Data;
using Circle.MainGame;

namespace Circle
{
	/// <summary>
	/// ユニット一覧のパラメータ（ListID はユニットマスターID）
	/// </summary>
	public class UnitListParam
	{
		public int ListID;
		public int ImageID;
		public int Level;
		public int LevelMax;
		public int cardLevelMaxExtend;
		public int Resonance;
		public int HitPoint;
		public int Attack;
		public int Exp;
		public int NextExp;
		public int NewFlag;
		public int Favorite;
		public Data.UnitMaster.Rarity Rarity;
		public Data.UnitMaster.Element Element;
		public int[] DeckNums = new int[8];		// チームごとの枠番号（-1 は入っていない）
	}

	/// <summary>
	/// ユニット画面の根。所持ユニットとチームから一覧を作り、編成・強化・共鳴の各画面が読むボタンと値を持つ
	/// </summary>
	public class Unit : MonoBehaviour
	{
		/// <summary>
		/// These values index objUnitScene, so the array must list the custom, power-up and
		/// resonance screens in this order.
		/// </summary>
		public enum SceneMode
		{
			Custom,
			PowerUp,
			Resonance,
		}

		public GameObject objButtonUnitList;
		public GameObject objButtonItemList;
		public GameObject objButtonCustom;
		public GameObject objButtonPowerUp;
		public GameObject objButtonEvolution;
		public GameObject objButtonBack;
		public GameObject objPowerUpPoint;
		public GameObject objMenu;
		public GameObject objFlickPoint;
		public GameObject objUnitTopBG;
		public GameObject objSortSelectView;
		public GameObject objUnitDetail;
		public GameObject objAvatarGetPopUp;
		public GameObject objAvatarDetail;
		public GameObject objTutorialProcessListIcon;
		public GameObject objTutorialProcessDeckIcon;
		public GameObject[] objUnitScene;

		public Sprite[] spriteReturnImage;
		public Sprite[] spriteRarityIcons;
		public Sprite noIcon;

		public int deckIndex;
		public int deckEquipmentIndex;
		public int tutorialProcessListId;
		public float customDefaultY;
		public float powerupDefaultY;
		public bool effectAnimationFlag = true;

		public List<UnitListParam> listUnitListParam = new List<UnitListParam>();
		public TutorialProcessManager classTutorialProcess;

		void Start()
		{
			SceneInit(true);
		}

		// 所持ユニットとチームから一覧を作り直す
		public void SceneInit(bool flag)
		{
			var gameData = GameManager.Instance.GameData;
			listUnitListParam = new List<UnitListParam>();
			foreach (var unit in gameData.userUnitList)
			{
				// Every owned unit needs a master entry, because its rarity and element are read
				// without a null check.
				var master = GameManager.Instance.UnitMaster.GetUnit(unit.id);
				var param = new UnitListParam
				{
					ListID = unit.id, ImageID = unit.id, Level = unit.unitLevel, LevelMax = unit.unitLevelMax,
					cardLevelMaxExtend = unit.cardLevelMaxExtend, Resonance = unit.reinforceCount, HitPoint = unit.life,
					Attack = unit.power, Exp = unit.currentExp, NextExp = unit.nextExp, NewFlag = unit.newFlg,
					Favorite = unit.favoriteFlg, Rarity = master.Rarity, Element = master.Element,
				};
				for (int deck = 0; deck < param.DeckNums.Length; deck++)
					param.DeckNums[deck] = Array.IndexOf(gameData.userDeckList[deck].mstCardIds, unit.id);
				listUnitListParam.Add(param);
			}
			SetPowerUpPoint();
			SetNewFlagObject();
		}

		#region 画面の切り替え（タブのボタン）
		public void ButtonCustom()
		{
			SoundManager.Instance.Play("se_ok_03");
			objUnitScene[(int)SceneMode.Custom].GetComponent<UnitSceneCustom>().Init();
		}

		public void ButtonPowerUp()
		{
			SoundManager.Instance.Play("se_ok_03");
			objUnitScene[(int)SceneMode.PowerUp].GetComponent<UnitScenePowerUp>().Init();
		}

		public void ButtonResonance(int listId)
		{
			objUnitScene[(int)SceneMode.Resonance].GetComponent<UnitResonance>().SetResonanceConf(listId);
		}
		#endregion

		#region ボタン
		public void AllButtonActive()
		{
			foreach (var button in new[] { objButtonUnitList, objButtonItemList, objButtonCustom, objButtonPowerUp, objButtonEvolution, objButtonBack })
				button.SetActive(true);
		}

		// 色だけ変える（true が灰色）
		public void SetButtonGrayOnly(GameObject obj, bool flag)
		{
			obj.GetComponent<Image>().color = flag ? Color.gray : Color.white;
		}

		// 押せるかどうかだけ変える
		public void SetButtonEnableOnly(GameObject obj, bool flag)
		{
			obj.GetComponent<Button>().enabled = flag;
		}

		// 押せるかどうかを変え、changeColor なら押せない時は灰色にする
		public void SetButtonEnable(GameObject obj, bool changeColor, bool flag)
		{
			SetButtonEnableOnly(obj, flag);
			if (changeColor)
				SetButtonGrayOnly(obj, !flag);
		}
		#endregion

		#region 一覧
		public void SetSortAction()
		{
			// Sorts ascending by ListID, which is the unit master id.
			listUnitListParam.Sort((a, b) => a.ListID - b.ListID);
		}

		public int SelectUnitLength()
		{
			return listUnitListParam.Count;
		}

		// 一覧で次に並べる番号（絞り込みはないのでそのまま）
		public int CheckSelectUnit(int index)
		{
			return index;
		}

		// 行数が変わっても一覧の先頭から末尾までの範囲にスクロール位置を収める
		public Vector3 ScrollPositionCorrection(Vector3 position, float defaultY, float lineHeight, int lines, Rect rect)
		{
			// For example, defaultY 0, lineHeight 100, 10 lines and a rect 400 high give maxY 600,
			// so y is held between 0 and 600. When all lines fit inside the rect, maxY equals
			// defaultY and the position is pinned there.
			float maxY = defaultY + Mathf.Max(0f, lines * lineHeight - rect.height);
			position.y = Mathf.Clamp(position.y, defaultY, maxY);
			return position;
		}

		public string GetSortTypeParam(UnitListParam param)
		{
			return param == null ? string.Empty : "Lv" + param.Level;
		}

		public UnitListParam GetUnitListParam(int listId)
		{
			return listUnitListParam.Find(p => p.ListID == listId);
		}

		public UnitListParam GetUnitListParam(int deck, int deckNum)
		{
			// Returns the first unit whose slot in that team equals deckNum. Passing -1 matches
			// the first unit that is not in that team.
			return listUnitListParam.Find(p => p.DeckNums[deck] == deckNum);
		}

		// 属性の番号（0 から）
		public int GetElement(Data.UnitMaster.Element element)
		{
			// Element value 1 maps to index 0, and a value of 0 would give -1.
			return (int)element - 1;
		}

		// レアリティアイコンの番号（0 から）
		public int GetRarity(Data.UnitMaster.Rarity rarity)
		{
			return (int)rarity - 1;
		}
		#endregion

		#region 新規フラグ
		public void SetNewFlagObject()
		{
			var newMark = objButtonUnitList.transform.FindChild("New");
			// The New child is optional. When present, it is lit while any unit still has NewFlag
			// 1.
			if (newMark != null)
				newMark.gameObject.SetActive(listUnitListParam.Exists(p => p.NewFlag == 1));
		}

		public void SetNewFlagOff(int listId)
		{
			var param = GetUnitListParam(listId);
			if (param != null)
				param.NewFlag = 0;
			// Clears the flag in both the list entry and the game data. The PlayerPrefs key
			// unitNewFlg plus the id is set to 0 only when the unit exists in game data.
			var unit = GameManager.Instance.GameData.userUnitList.Find(u => u.id == listId);
			if (unit != null)
			{
				unit.newFlg = 0;
				PlayerPrefs.SetInt("unitNewFlg" + listId, 0);
			}
			SetNewFlagObject();
		}
		#endregion

		#region 演出と表示
		public void SetUnitTopEffect(bool flag)
		{
			objUnitTopBG.SetActive(flag);
		}

		public void OpenDeckUpdateErrorView(Action<int> callback)
		{
			SoundManager.Instance.Play("se_popup_01");
			// The popup's int result goes straight to callback.
			PopupManager.Instance.ShowPopupYesNo("", "チームが保存されていません。\n変更を破棄してよろしいですか？", callback);
		}

		public void SetEffectResonance(int listId, Action callback)
		{
			StartCoroutine(PlayEffect("se_overlap_1", callback));
		}

		public void SetEffectPowerUp(int imageId, Action callback)
		{
			StartCoroutine(PlayEffect("se_strengthening_1", callback));
		}

		// 演出は空の代替なので、効果音を鳴らして1秒後に終わる
		IEnumerator PlayEffect(string se, Action callback)
		{
			SoundManager.Instance.Play(se);
			// The callback fires one scaled second after the sound starts. The sound itself is not
			// stopped here.
			yield return new WaitForSeconds(1f);
			callback();
		}

		// 開いている詳細を今の値で表示し直す
		public void UpdateUnitDetail(int listId)
		{
			var unit = GameManager.Instance.GameData.userUnitList.Find(u => u.id == listId);
			// Redraws only when the detail view is already open and the unit is still owned.
			// SetUnitDetail plays se_ok_03 and turns flicking on.
			if (objUnitDetail.activeSelf && unit != null)
				objUnitDetail.GetComponent<UnitDetail>().SetUnitDetail(unit, true, "se_ok_03");
		}

		public void SetPowerUpPoint()
		{
			UserGameMoneyList point;
			// A missing entry under key "5" leaves point null, and 0 is shown.
			GameManager.Instance.GameData.userGameMoneyList.TryGetValue("5", out point);
			objPowerUpPoint.GetComponentInChildren<TextMeshProUGUI>().text = point == null ? "0" : point.currentValue.ToString();
		}
		#endregion
	}
}
