/*
 * Runs the unit power-up screen. The player picks an owned unit from a grid of six per row,
 * chooses a step of one level, five levels, or up to the cap, sees before and after stats with the
 * point cost, and sends a grow request to the server. Init sets up the tab buttons and panels, and
 * each selection handler sets listId and rebuilds the views through SetBeforeUnitParam,
 * SetAfterUnitParam and SetUnitList. GetUpLevel decides how many levels are affordable and within
 * the cap, and both the preview and the success callback use it. On success CallbackUnitGrow
 * applies the new level, stats and cost to the local game data, then an optional effect, a result
 * popup and an avatar popup follow in turn.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System;
using System.Linq;
using Circle.Common;
using Circle.Common.SCWeb;
using Circle.MainGame;

namespace Circle
{
	/// <summary>
	/// Drives the power-up panel through sceneManager, the shared Unit screen object whose tab
	/// buttons, unit list data and helpers every method here uses.
	/// </summary>
	public class UnitScenePowerUp : MonoBehaviour
	{
		/// <summary>
		/// Shown in objAfterError by SetAfterUnitParam when the currency entry keyed "5" is below
		/// the cost of the chosen step.
		/// </summary>
		public const string MessagePowerUpErrorPoint = "強化Pが不足";
		/// <summary>
		/// Shown by SetAfterUnitParam when GetUpLevel returns zero or less, meaning the unit
		/// already sits at LevelMax + cardLevelMaxExtend.
		/// </summary>
		public const string MessagePowerUpErrorMax = "これ以上強化できません";

		/// <summary>
		/// Values of powerUpType, each also an index into objButtonPowerUpType, so the buttons must
		/// be ordered one-level, five-level, max.
		/// </summary>
		public const int PowerUpTypeLevel1 = 0;
		public const int PowerUpTypeLevel5 = 1;
		public const int PowerUpTypeLevelMax = 2;

		public Unit sceneManager;
		
		public GameObject objCanvas;
		public GameObject objUnitListScroll;
		public GameObject objUnitListParent;
		public GameObject objSelectUnitIcon;
		public GameObject[] objButtonPowerUpType;

		public GameObject objPowerUpPopUp;
		public GameObject objButtonPowerUpPopUpOK;
		public GameObject objBeforeUnitParam;

		public GameObject objAfterUnitParam;
		public GameObject objAfterError;
		public GameObject objPowerUpAfterPoint;
		public GameObject objButtonPowerUpAction;

		public GameObject objTextUnitNum;
		public GameObject objTextUnitName;
		/// <summary>
		/// ListID of the unit being powered up; a value with no match in GetUnitListParam leaves
		/// the screen empty with every step button disabled.
		/// </summary>
		public int listId;

		public GameObject objTextAfterUnitName;
		public GameObject objAfterUnitIcon;
		public GameObject objAfterParam;
		public GameObject objPowerPoint;

		[SerializeField]
		private RectTransform prefabUnitList;
		/// <summary>
		/// Row instances built by SetUnitList; DeleteUnitList destroys them and nulls the array
		/// before each rebuild.
		/// </summary>
		private RectTransform[] rectUnitLists;

		/// <summary>
		/// Pending taps on a list slot and on the deck button; ResetUnitSelectPos clears both
		/// highlights and nulls them.
		/// </summary>
		GameObject objUnitListSelect;
		GameObject objUnitDeckSelect;

		Vector3 unitListSelectDefaultPositon;
		Vector3 unitDeckSelectDefaultPositon;

		GameObject objEffect;

		/// <summary>
		/// Level before the last successful grow, stored by CallbackUnitGrow for the before→after
		/// text in SetPowerUpPopUp.
		/// </summary>
		int beforeLevel;

		public int powerUpType{get; private set;}

		/// <summary>
		/// Tab buttons are first grayed with the power-up tab marked, and only made clickable after
		/// the panel's show animation finishes, or at once when showPopup is false. The step resets
		/// to one level each time, and the evolution tab is enabled only when progress entry
		/// Data.Progress.N_Scenario115 is set.
		/// </summary>
		public void Init(bool showPopup = true)
		{
			sceneManager.AllButtonActive();
			sceneManager.SetButtonGrayOnly(sceneManager.objButtonUnitList, false);
			sceneManager.SetButtonGrayOnly(sceneManager.objButtonItemList, false);
			sceneManager.SetButtonGrayOnly(sceneManager.objButtonCustom, false);
			sceneManager.SetButtonGrayOnly(sceneManager.objButtonPowerUp, true);
			sceneManager.SetButtonGrayOnly(sceneManager.objButtonEvolution, false);
			sceneManager.objButtonBack.GetComponent<Image>().sprite = sceneManager.spriteReturnImage[1];
			ResetUnitSelectPos();
			// Runs before the panels are filled so they see the one-level step; it also refreshes
			// the after panel itself.
			SetPowerUpType(PowerUpTypeLevel1);

			var listParam = sceneManager.GetUnitListParam(listId);
			if(listParam != null)
			{
				objSelectUnitIcon.GetComponent<UnitPowerUpSelectButton>().SetDeckButton(sceneManager, this, listParam.ListID, GameManager.Instance.UnitIconImageMaster.GetImage(listParam.ImageID));
			}
			else
			{
				// With no matching unit the deck icon gets ListID -1 and no sprite.
				objSelectUnitIcon.GetComponent<UnitPowerUpSelectButton>().SetDeckButton(sceneManager, this,-1,null);
			}
			SetBeforeUnitParam(listId);
			SetAfterUnitParam(listId);

			SetUnitList();
			sceneManager.SetNewFlagObject();
			sceneManager.objUnitTopBG.SetActive(false);
			sceneManager.SetUnitTopEffect(false);

			if(showPopup)
			{
				gameObject.GetComponent<UnitBasePopup>().ShowPopup(()=>{
					sceneManager.objPowerUpPoint.SetActive(true);
					sceneManager.SetButtonEnableOnly(sceneManager.objButtonUnitList, true);
					sceneManager.SetButtonEnableOnly(sceneManager.objButtonItemList, true);
					sceneManager.SetButtonEnableOnly(sceneManager.objButtonCustom, true);
					sceneManager.SetButtonEnableOnly(sceneManager.objButtonPowerUp, false);
					sceneManager.SetButtonEnableOnly(sceneManager.objButtonEvolution,
						GameManager.Instance.GameData.progress[Data.Progress.N_Scenario115]);
					sceneManager.SetButtonEnableOnly(sceneManager.objButtonBack, true);

					sceneManager.classTutorialProcess.GotoNextProcess(TutorialProcessType.UnitPowerUpButton);
				});
			}
			else
			{
				sceneManager.objPowerUpPoint.SetActive(true);
				sceneManager.SetButtonEnableOnly(sceneManager.objButtonUnitList, true);
				sceneManager.SetButtonEnableOnly(sceneManager.objButtonItemList, true);
				sceneManager.SetButtonEnableOnly(sceneManager.objButtonCustom, true);
				sceneManager.SetButtonEnableOnly(sceneManager.objButtonPowerUp, false);
				sceneManager.SetButtonEnableOnly(sceneManager.objButtonEvolution,
					GameManager.Instance.GameData.progress[Data.Progress.N_Scenario115]);
				sceneManager.SetButtonEnableOnly(sceneManager.objButtonBack, true);

				// Without the show animation the panel object is activated here directly.
				gameObject.SetActive(true);
				sceneManager.classTutorialProcess.GotoNextProcess(TutorialProcessType.UnitPowerUpButton);
			}
		}

		/// <summary>
		/// Re-sorts the list, then rebuilds the selectable unit grid from
		/// sceneManager.listUnitListParam, one prefab row per six units.
		/// </summary>
		public void SetUnitList()
		{
			sceneManager.SetSortAction();
			DeleteUnitList();

			var num = sceneManager.SelectUnitLength();
			objTextUnitNum.GetComponent<TextMeshProUGUI>().text = num.ToString();

			if(num <= 0)
				return;

			// Rows are a ceiling division by six: 13 units give 13/6 = 2 full rows plus 1 partial,
			// so 3 rows; 12 units give exactly 2.
			var quoit = num/6;
			var useDeck = (num % 6 == 0) ? 0 : 1;
			var squaresNum = quoit + useDeck;
			// The scroll content offset is recomputed through ScrollPositionCorrection for the new
			// row count before any row is created.
			var position = (objUnitListScroll.GetComponent<UnitListScrollRect>().content.localPosition);
			position = sceneManager.ScrollPositionCorrection(position, sceneManager.powerupDefaultY, 106f, squaresNum, 
				objUnitListScroll.GetComponent<RectTransform>().rect);
			objUnitListScroll.GetComponent<UnitListScrollRect>().content.localPosition = position;


			rectUnitLists = new RectTransform[squaresNum];
			// cnt is one running index into listUnitListParam across all rows; each child other
			// than Panel is one slot.
			var cnt = 0;
			for(var i = 0; i < rectUnitLists.Length; i++)
			{
				rectUnitLists[i] = Instantiate(prefabUnitList);
				rectUnitLists[i].SetParent(objUnitListParent.transform, false);

				foreach(Transform childObj in rectUnitLists[i].transform)
				{
					if(childObj.name == "Panel") continue;
					// The index is replaced by CheckSelectUnit's return value before use, so each
					// slot shows whichever entry that call yields.
					cnt = sceneManager.CheckSelectUnit(cnt);

					if(cnt < sceneManager.listUnitListParam.Count)
					{
						childObj.GetComponent<UnitPowerUpSelectButton>().SetSelectButton(sceneManager,this, sceneManager.listUnitListParam[cnt].ListID);

						foreach(Transform t in childObj)
						{
							if(t.name == "UnitIcon")
							{
								t.GetComponent<Image>().sprite = GameManager.Instance.UnitIconImageMaster.GetImage( sceneManager.listUnitListParam[cnt].ImageID);
								// Units at LevelMax + cardLevelMaxExtend are grayed;
								// UnitListSelect ignores taps on them with the same test.
								t.GetComponent<Image>().color = (sceneManager.listUnitListParam[cnt].Level >= sceneManager.listUnitListParam[cnt].LevelMax + sceneManager.listUnitListParam[cnt].cardLevelMaxExtend) ? Color.gray : Color.white;
							}
							else if(t.name == "TextLv")
							{
								t.GetComponent<TextMeshProUGUI>().text = sceneManager.GetSortTypeParam(sceneManager.listUnitListParam[cnt]);
							}
							else if(t.name == "New")
							{
								if(sceneManager.listUnitListParam[cnt].NewFlag == 1){
									t.gameObject.SetActive(true);
								}else{
									t.gameObject.SetActive(false);
								}
							}
							else if(t.name == "LockIcon")
							{
								if(sceneManager.listUnitListParam[cnt].Favorite == 1){
									t.gameObject.SetActive(true);
								}else{
									t.gameObject.SetActive(false);
								}
							}
							else if(t.name == "UnitSelected")
							{
								// Only ever switched on here; each rebuild uses freshly
								// instantiated rows, so the previous target's highlight goes away
								// with the old rows.
								if(objSelectUnitIcon.GetComponent<UnitPowerUpSelectButton>().listID == sceneManager.listUnitListParam[cnt].ListID){
									t.gameObject.SetActive(true);
								}
							}
							else if(t.name == "Tokkou")
							{
								t.gameObject.SetActive(GameManager.Instance.UnitMaster.IsBonusUnit(sceneManager.listUnitListParam[cnt].ListID));
							}
						}
						cnt++;
					}
					else
					{
						// Slots past the end of the list, normally in the last row, are hidden
						// rather than left blank.
						childObj.gameObject.SetActive(false);
					}
				}
			}
		}
		/// <summary>
		/// A second call does nothing, because the array is nulled once its rows are destroyed.
		/// </summary>
		public void DeleteUnitList()
		{
			if(rectUnitLists != null)
			{
				for(var i = 0; i < rectUnitLists.Length; i++)
				{
					if(rectUnitLists[i] != null)
						Destroy(rectUnitLists[i].gameObject);
				}
				rectUnitLists = null;
			}
		}

		//リスト上の選択ボタン
		public void UnitListSelect(GameObject obj, int id)
		{
			var listParam = sceneManager.GetUnitListParam(obj.GetComponent<UnitPowerUpSelectButton>().listID);
			if(listParam != null)
			{
				// Maxed units return here before any state changes, including the final
				// ResetUnitSelectPos.
				if(listParam.Level >= listParam.LevelMax + listParam.cardLevelMaxExtend) return;
				if(objUnitListSelect != null){
					objUnitListSelect.GetComponent<UnitPowerUpSelectButton>().selectFlag = false;
					objUnitListSelect.transform.FindChild("UnitSelected").gameObject.SetActive(false);
				}
				// A slot is recorded as pending only when no deck tap is waiting.
				if(objUnitDeckSelect == null){
					objUnitListSelect = obj;
					objUnitListSelect.GetComponent<UnitPowerUpSelectButton>().selectFlag = true;
					objUnitListSelect.transform.FindChild("UnitSelected").gameObject.SetActive(true);
				}
				
				SoundManager.Instance.Play( "se_ok_03" );
				objSelectUnitIcon.GetComponent<UnitPowerUpSelectButton>().SetDeckButton(sceneManager, this, listParam.ListID, GameManager.Instance.UnitIconImageMaster.GetImage(listParam.ImageID));

				SetBeforeUnitParam(listParam.ListID);
				SetAfterUnitParam(listParam.ListID);
				listId = listParam.ListID;

				SetUnitList();
				// Re-applies the current step so its buttons become enabled now that a unit is
				// chosen.
				SetPowerUpType(powerUpType);
			}
			ResetUnitSelectPos();
		}

		//デッキボタン選択
		public void UnitDeckSelect(GameObject obj)
		{
			if(objUnitListSelect == null)
			{
				objUnitDeckSelect = obj;
				objUnitDeckSelect.GetComponent<UnitPowerUpSelectButton>().selectFlag = true;
				objUnitDeckSelect.transform.FindChild("UnitSelected").gameObject.SetActive(true);
			}
			if(objUnitListSelect != null){
				var listParam = sceneManager.GetUnitListParam(objUnitListSelect.GetComponent<UnitPowerUpSelectButton>().listID);
				if(listParam != null)
				{
					SoundManager.Instance.Play( "se_ok_03" );
					obj.GetComponent<UnitPowerUpSelectButton>().SetDeckButton(sceneManager,this, listParam.ListID, GameManager.Instance.UnitIconImageMaster.GetImage(listParam.ImageID));

					SetBeforeUnitParam(listParam.ListID);
					SetAfterUnitParam(listParam.ListID);
					listId = listParam.ListID;

					SetUnitList();
				}
				ResetUnitSelectPos();
			}
		}

		public void ResetUnitSelectPos()
		{
			if(objUnitListSelect != null){
				objUnitListSelect.GetComponent<UnitPowerUpSelectButton>().selectFlag = false;
				objUnitListSelect.transform.FindChild("UnitSelected").gameObject.SetActive(false);
			}
			if(objUnitDeckSelect != null){
				objUnitDeckSelect.GetComponent<UnitPowerUpSelectButton>().selectFlag = false;
				objUnitDeckSelect.transform.FindChild("UnitSelected").gameObject.SetActive(false);
			}
			objUnitListSelect = null;
			objUnitDeckSelect = null;
		}

		/// <summary>
		/// Entry point for the step buttons; plays the click sound, then applies the step.
		/// </summary>
		public void ButtonSetPowerUpType(int type)
		{
			SoundManager.Instance.Play( "se_ok_03" );
			SetPowerUpType(type);
		}

		/// <summary>
		/// The chosen button is white and disabled so it cannot be pressed again; the others are
		/// gray and clickable only while a unit is chosen. With no unit every button is gray and
		/// disabled, yet powerUpType is still stored.
		/// </summary>
		public void SetPowerUpType(int type)
		{
			var listParam = sceneManager.GetUnitListParam(listId);
			for(int i = 0; i < objButtonPowerUpType.Length; i++)
			{
				if(i == type && listParam != null)
				{
					objButtonPowerUpType[i].GetComponent<Image>().color = Color.white;
					objButtonPowerUpType[i].GetComponent<Button>().enabled = false;
					objButtonPowerUpType[i].GetComponentInChildren<TextMeshProUGUI>().color = Color.white;
				}
				else
				{
					objButtonPowerUpType[i].GetComponent<Image>().color = Color.gray;
					objButtonPowerUpType[i].GetComponent<Button>().enabled = (listParam==null) ? false : true;
					objButtonPowerUpType[i].GetComponentInChildren<TextMeshProUGUI>().color = Color.gray;
				}
			}

			powerUpType = type;
			// The after panel depends on powerUpType through GetUpLevel, so it is refreshed only
			// after the field is set.
			SetAfterUnitParam(listId);
		}

		//PowerUp
		public void ButtonPowerUp()
		{
			SoundManager.Instance.Play( "se_ok_03" );

			var powerUp = (powerUpType == PowerUpTypeLevel1) ? 1 : 5;
			var powerUpMax = (powerUpType == PowerUpTypeLevelMax) ? 1 : 0;

			// The loading overlay stays up until CallbackUnitGrow hides it on either path.
			PopupManager.ShowNowLoading(true);

			sceneManager.classTutorialProcess.GotoNextProcess(TutorialProcessType.UnitPowerUpAction);
			// The matching Pop is in CallbackCloseAvatarGetPopUp after the result popups close, or in CallbackUnitGrow on a server error.
			BackButtonManager.Push(BackButtonManager.BackMode.UnitPowerUp);

			NetworkSCWebManager.Instance.UnitGrow(listId, powerUp, powerUpMax, CallbackUnitGrow);
		}

		/// <summary>
		/// On a server error only the loading overlay, the back-button mode and an error popup are
		/// handled, and no local data changes.
		/// </summary>
		public void CallbackUnitGrow(NwSCWebRequestBase req)
		{
			if(req.ErrorCode != NetworkSCWebError.NoError)
			{
				PopupManager.ShowNowLoading(false);
				BackButtonManager.Pop();
				SoundManager.Instance.Play("se_popup_01");
				PopupManager.Instance.ShowPopup("エラー", req.ErrorMessage, PopupMode.CloseCloseIcon,
					result =>
				{
					SoundManager.Instance.Play("se_cancel_01");
				});
				return;
			}

			// On success the local copy is updated from the client's own calculation: the level
			// gain comes from GetUpLevel and the cost from GetPowerUpCost, not from fields of req.
			var listParam = sceneManager.GetUnitListParam(listId);
			objAfterUnitParam.SetActive(false);
			objAfterError.SetActive(false);
			objPowerUpAfterPoint.SetActive(false);
			SetButtonPowerUp(false);

			// Order matters: levelUp, beforeLevel and the cost read the level and currency before
			// both change below. Example: Level 10 with the five-level step affordable gives
			// levelUp 5, cost GetPowerUpCost(10, 15, rarity), beforeLevel 10 and a new Level of
			// 15.
			var levelUp = GetUpLevel(listId);
			beforeLevel = listParam.Level;
			var cost = GameManager.Instance.UnitMaster.GetPowerUpCost(listParam.Level, listParam.Level + levelUp, (int)listParam.Rarity);
			GameManager.Instance.GameData.userGameMoneyList["5"].currentValue -= cost; //遊玉
			sceneManager.SetPowerUpPoint();
			listParam.Level = listParam.Level + levelUp;

			var hpUp = GameManager.Instance.UnitMaster.GetUnit(listParam.ListID).ReinforceLife;
			// HP and attack are recomputed at the new level together with the unit's resonance.
			listParam.HitPoint = GameManager.Instance.UnitMaster.GetLife(listParam.ListID, listParam.Level, listParam.Resonance);

			var atkUp = GameManager.Instance.UnitMaster.GetUnit(listParam.ListID).ReinforcePower;
			listParam.Attack = GameManager.Instance.UnitMaster.GetPower(listParam.ListID, listParam.Level, listParam.Resonance);
			// Exp becomes the total cost from level 1 to the new level and NextExp the cost of one
			// more level; at Level 15 these are GetPowerUpCost(1, 15, r) and GetPowerUpCost(15,
			// 16, r).
			listParam.Exp = GameManager.Instance.UnitMaster.GetPowerUpCost(1, listParam.Level, (int)listParam.Rarity);
			listParam.NextExp = GameManager.Instance.UnitMaster.GetPowerUpCost(listParam.Level, listParam.Level+1, (int)listParam.Rarity);

			// Mirrors the new values into the userUnitList entry with the same id; the loop stops
			// at the first match and changes nothing if none matches.
			for(var i = 0; i < GameManager.Instance.GameData.userUnitList.Count; i++)
			{
				if(listParam.ListID == GameManager.Instance.GameData.userUnitList[i].id)
				{
					GameManager.Instance.GameData.userUnitList[i].unitLevel = listParam.Level;
					GameManager.Instance.GameData.userUnitList[i].life = listParam.HitPoint;
					GameManager.Instance.GameData.userUnitList[i].power = listParam.Attack;
					GameManager.Instance.GameData.userUnitList[i].currentExp = listParam.Exp;
					GameManager.Instance.GameData.userUnitList[i].nextExp = listParam.NextExp;
					break;
				}
			}

			sceneManager.SetNewFlagOff(listId);
			SetBeforeUnitParam(listId);
			SetAfterUnitParam(listId);
			SetUnitList();
			// Refreshes the step buttons and the after panel for the new level; at the cap this
			// shows the max message and disables the action button.
			SetPowerUpType(powerUpType);

			PopupManager.ShowNowLoading(false);
			// The result popup follows the power-up effect when effects are on, otherwise it opens
			// at once.
			if(sceneManager.effectAnimationFlag)
			{
				sceneManager.SetEffectPowerUp(listParam.ImageID, CllbackEffectEnd);
			}
			else
			{
				CllbackEffectEnd();
			}
		}

		static Action<int> cnt;
		/// <summary>
		/// Reached either through the effect's end callback or directly from CallbackUnitGrow;
		/// opens the result popup for the current listId.
		/// </summary>
		public void CllbackEffectEnd()
		{
			SetPowerUpPopUp(listId);
		}

		/// <summary>
		/// Fills the result popup from the already updated unit: the level text pairs beforeLevel
		/// with the new Level, HP and attack come from the new level, and the plus texts come from
		/// resonance alone.
		/// </summary>
		public void SetPowerUpPopUp(int list_id)
		{
			var listParam = sceneManager.GetUnitListParam(list_id);
			objTextAfterUnitName.GetComponent<TextMeshProUGUI>().text = GameManager.Instance.UnitMaster.GetUnit(listParam.ListID).Name;
			objAfterUnitIcon.GetComponent<Image>().sprite = GameManager.Instance.UnitIconImageMaster.GetImage(listParam.ImageID);
			
			foreach(Transform t in objAfterParam.transform)
			{
				if(t.name == "LevelArea")
				{
					foreach(Transform it_t in t)
					{
						if(it_t.name == "TextLevel")
						{
							if(listParam != null)
							{
								it_t.gameObject.SetActive(true);
								it_t.GetComponent<TextMeshProUGUI>().text = beforeLevel.ToString() + "→" + listParam.Level.ToString();
							}
							else
							{
								it_t.gameObject.SetActive(false);
							}
						}
					}
				}
				else if(t.name == "HpArea")
				{
					foreach(Transform it_t in t)
					{
						if(it_t.name == "TextHp")
						{
							if(listParam != null)
							{
								it_t.gameObject.SetActive(true);
								var paramHP = GameManager.Instance.UnitMaster.GetLife(listParam.ListID, listParam.Level, listParam.Resonance);
								it_t.GetComponent<TextMeshProUGUI>().text = paramHP.ToString();
							}
							else
							{
								it_t.gameObject.SetActive(false);
							}
						}
						else if(it_t.name == "PanelHp")
						{
							foreach(Transform itt_t in it_t)
							{
								if(itt_t.name == "TextHpPlus")
								{
									if(listParam != null)
									{
										itt_t.gameObject.SetActive(true);
										var ReinforceHp = GameManager.Instance.UnitMaster.GetUnit(listParam.ListID).ReinforceLife;
										var currentHp = GameManager.Instance.UnitMaster.CalcReinforceLife(listParam.ListID, listParam.Resonance);
										itt_t.GetComponent<TextMeshProUGUI>().text = "(+" + currentHp.ToString() + ")";
										itt_t.gameObject.SetActive((currentHp > 0) ? true : false);
									}
									else
									{
										itt_t.gameObject.SetActive(false);
									}
								}
							}
						}
					}
				}
				else if(t.name == "AtkArea")
				{
					foreach(Transform it_t in t)
					{
						if(it_t.name == "TextAtk")
						{
							if(listParam != null)
							{
								it_t.gameObject.SetActive(true);
								var paramAttack = GameManager.Instance.UnitMaster.GetPower(listParam.ListID, listParam.Level, listParam.Resonance);
								it_t.GetComponent<TextMeshProUGUI>().text = paramAttack.ToString();
							}
							else
							{
								it_t.gameObject.SetActive(false);
							}
						}
						else if(it_t.name == "PanelAtk")
						{
							foreach(Transform itt_t in it_t)
							{
								if(itt_t.name == "TextAtkPlus")
								{
									if(listParam != null)
									{
										itt_t.gameObject.SetActive(true);
										var ReinforceAttack = GameManager.Instance.UnitMaster.GetUnit(listParam.ListID).ReinforcePower;
										var currentAttack = GameManager.Instance.UnitMaster.CalcReinforcePower(listParam.ListID, listParam.Resonance);
										itt_t.GetComponent<TextMeshProUGUI>().text = "(+" + currentAttack.ToString() + ")";
										itt_t.gameObject.SetActive((currentAttack > 0) ? true : false);
									}
									else
									{
										itt_t.gameObject.SetActive(false);
									}
								}
							}
						}
					}
				}
			}
			
			SoundManager.Instance.Stop( "se_strengthening_1" );
			SoundManager.Instance.Play( "se_strengthening_2" );
			
			// The OK button stays disabled until the show animation's callback runs, so the popup
			// cannot be closed mid-animation.
			objButtonPowerUpPopUpOK.GetComponent<Button>().enabled = false;
			objPowerUpPopUp.GetComponent<UnitBasePopup>().ShowPopup(()=>{
				objButtonPowerUpPopUpOK.GetComponent<Button>().enabled = true;
			});
		}

		/// <summary>
		/// Disabling OK first blocks repeated taps while the close animation plays. After it
		/// closes, the avatar-get popup is shown with GameData.unitGrowResult.getResults starting
		/// at index 0, and CallbackCloseAvatarGetPopUp runs when that popup closes.
		/// </summary>
		public void ButtonClosePowerUpPopUp()
		{
			SoundManager.Instance.Play( "se_cancel_01" );
			objButtonPowerUpPopUpOK.GetComponent<Button>().enabled = false;
			
			objPowerUpPopUp.GetComponent<UnitBasePopup>().ClosePopup(
				() => {
					sceneManager.objAvatarGetPopUp.GetComponent<AvatarGetPopUp>().SetAvatarGetPopUp(GameManager.Instance.GameData.unitGrowResult.getResults,
						0, sceneManager.objAvatarDetail, sceneManager.objMenu, CallbackCloseAvatarGetPopUp);
				}
			);
		}

		public void CallbackCloseAvatarGetPopUp()
		{
			// The tutorial check reads the Unit component on the root object, while the next step
			// is triggered through sceneManager.
			if(transform.root.gameObject.GetComponent<Unit>().classTutorialProcess.GetIsTutorialProcess()){
				sceneManager.classTutorialProcess.GotoNextProcessCallback();
			}
			BackButtonManager.Pop();
		}

		/// <summary>
		/// Writes the current stats into objBeforeUnitParam by walking its children by name; every
		/// field is hidden when list_id has no unit, and children with other names are left
		/// untouched.
		/// </summary>
		public void SetBeforeUnitParam(int list_id)
		{
			var listParam = sceneManager.GetUnitListParam(list_id);
			objTextUnitName.GetComponent<TextMeshProUGUI>().text = (listParam == null) ? string.Empty : GameManager.Instance.UnitMaster.GetUnit(listParam.ListID).Name;
			
			foreach(Transform t in objBeforeUnitParam.transform)
			{
				if(t.name == "LevelArea")
				{
					foreach(Transform it_t in t)
					{
						if(it_t.name == "TextLevel")
						{
							if(listParam != null)
							{
								it_t.gameObject.SetActive(true);
								it_t.GetComponent<TextMeshProUGUI>().text = listParam.Level.ToString();
							}
							else
							{
								it_t.gameObject.SetActive(false);
							}
						}
						else if(it_t.name == "TextLevelMax")
						{
							if(listParam != null)
							{
								it_t.gameObject.SetActive(true);
								int levelParam = listParam.LevelMax + listParam.cardLevelMaxExtend;
								// The cap shown is LevelMax + cardLevelMaxExtend, colored by the
								// extend amount; for example 50 + 10 shows 60 in the color for an
								// extend of 10.
								it_t.GetComponent<TextMeshProUGUI>().text = UnitDetail.AppendColorTag(levelParam.ToString(), UnitDetail.GetColorByLevelMaxExtend(listParam.cardLevelMaxExtend));
							}
							else
							{
								it_t.gameObject.SetActive(false);
							}
						}
					}
				}
				else if(t.name == "HpArea")
				{
					foreach(Transform it_t in t)
					{
						if(it_t.name == "TextHp")
						{
							if(listParam != null)
							{
								it_t.gameObject.SetActive(true);
								var paramHP = GameManager.Instance.UnitMaster.GetLife(listParam.ListID, listParam.Level, listParam.Resonance);
								it_t.GetComponent<TextMeshProUGUI>().text = paramHP.ToString();
							}
							else
							{
								it_t.gameObject.SetActive(false);
							}
						}
						else if(it_t.name == "PanelHp")
						{
							foreach(Transform itt_t in it_t)
							{
								if(itt_t.name == "TextHpPlus")
								{
									if(listParam != null)
									{
										itt_t.gameObject.SetActive(true);
										var ReinforceHp = GameManager.Instance.UnitMaster.GetUnit(listParam.ListID).ReinforceLife;
										var currentHp = GameManager.Instance.UnitMaster.CalcReinforceLife(listParam.ListID, listParam.Resonance);
										// The text is set first, then the object is hidden again
										// when the bonus is zero, so "(+0)" is never shown.
										itt_t.GetComponent<TextMeshProUGUI>().text = "(+" + currentHp.ToString() + ")";
										itt_t.gameObject.SetActive((currentHp > 0) ? true : false);
									}
									else
									{
										itt_t.gameObject.SetActive(false);
									}
								}
							}
						}
					}
				}
				else if(t.name == "AtkArea")
				{
					foreach(Transform it_t in t)
					{
						if(it_t.name == "TextAtk")
						{
							if(listParam != null)
							{
								it_t.gameObject.SetActive(true);
								var paramAttack = GameManager.Instance.UnitMaster.GetPower(listParam.ListID, listParam.Level, listParam.Resonance);
								it_t.GetComponent<TextMeshProUGUI>().text = paramAttack.ToString();
							}
							else
							{
								it_t.gameObject.SetActive(false);
							}
						}
						else if(it_t.name == "PanelAtk")
						{
							foreach(Transform itt_t in it_t)
							{
								if(itt_t.name == "TextAtkPlus")
								{
									if(listParam != null)
									{
										itt_t.gameObject.SetActive(true);
										var ReinforceAttack = GameManager.Instance.UnitMaster.GetUnit(listParam.ListID).ReinforcePower;
										var currentAttack = GameManager.Instance.UnitMaster.CalcReinforcePower(listParam.ListID, listParam.Resonance);
										itt_t.GetComponent<TextMeshProUGUI>().text = "(+" + currentAttack.ToString() + ")";
										itt_t.gameObject.SetActive((currentAttack > 0) ? true : false);
									}
									else
									{
										itt_t.gameObject.SetActive(false);
									}
								}
							}
						}
					}
				}
				else if(t.name == "KyomeiArea"){
					foreach(Transform it_t in t) {
						if(it_t.name == "PanelKyomei") {
							foreach(Transform itt_t in it_t) {
								if(itt_t.name == "TextKyomeiPlus") {
									if(listParam != null) {
										itt_t.gameObject.SetActive(true);
										itt_t.GetComponent<TextMeshProUGUI>().text = "+" + listParam.Resonance.ToString();
										// Same pattern for resonance: "+0" is written but hidden.
										itt_t.gameObject.SetActive((listParam.Resonance > 0) ? true : false);
									} else {
										itt_t.gameObject.SetActive(false);
									}
								}
							}
						}
					}
				}
				else if(t.name == "RarityIcon")
				{
					if(listParam != null)
					{
						t.gameObject.SetActive(true);
						// GetRarity maps the unit's rarity to an index into spriteRarityIcons.
						t.GetComponent<Image>().sprite = sceneManager.spriteRarityIcons[sceneManager.GetRarity(listParam.Rarity)];
					}
					else
					{
						t.gameObject.SetActive(false);
					}
				}
			}
		}

		/// <summary>
		/// Previews the unit after the chosen step and sets the cost texts and the action button.
		/// It ends in one of three states: nothing selected, already capped, or a preview that is
		/// either affordable or flagged as short of points.
		/// </summary>
		public void SetAfterUnitParam(int list_id)
		{
			var listParam = sceneManager.GetUnitListParam(list_id);
			if(listParam == null || powerUpType < 0)
			{
				objAfterUnitParam.SetActive(false);
				objAfterError.SetActive(false);
				objPowerUpAfterPoint.SetActive(false);
				SetButtonPowerUp(false);
				objPowerPoint.SetActive(false);
				return;
			}

			// GetUpLevel already shrinks the step to what fits under the cap and, where possible,
			// what is affordable; zero means the unit is at its cap.
			int levelUp = GetUpLevel(list_id);

			if(levelUp <= 0)
			{
				objAfterUnitParam.SetActive(false);
				objAfterError.SetActive(true);
				objAfterError.GetComponentInChildren<TextMeshProUGUI>().text = MessagePowerUpErrorMax;
				SetButtonPowerUp(false);
				objPowerUpAfterPoint.SetActive(false);
				objPowerPoint.SetActive(false);
				return;
			}

			var cost = GameManager.Instance.UnitMaster.GetPowerUpCost(listParam.Level, listParam.Level + levelUp, (int)listParam.Rarity);
			// The remaining-point text may go negative: with 1000 held and a cost of 1200 it shows
			// -200, the cost text turns red, the shortage message shows and the button is
			// disabled, while the preview stays visible.
			SetPowerUpAfterPoint(GameManager.Instance.GameData.userGameMoneyList["5"].currentValue - cost);
			SetPowerPoint(cost);

			if(GameManager.Instance.GameData.userGameMoneyList["5"].currentValue < cost)
			{
				objAfterError.SetActive(true);
				objAfterError.GetComponentInChildren<TextMeshProUGUI>().text = MessagePowerUpErrorPoint;
				SetButtonPowerUp(false);
			}
			else
			{
				objAfterError.SetActive(false);
				SetButtonPowerUp(true);
			}

			objAfterUnitParam.SetActive(true);
			foreach(Transform t in objAfterUnitParam.transform)
			{
				if(t.name == "LevelArea")
				{
					foreach(Transform it_t in t)
					{
						if(it_t.name == "TextLevel")
						{
							if(listParam != null)
							{
								it_t.gameObject.SetActive(true);
								// The level shown is the target level, for example 10 + 5 = 15,
								// while the cap text matches the before panel.
								it_t.GetComponent<TextMeshProUGUI>().text = (listParam.Level + levelUp).ToString();
							}
							else
							{
								it_t.gameObject.SetActive(false);
							}
						}
						else if(it_t.name == "TextLevelMax")
						{
							if(listParam != null)
							{
								it_t.gameObject.SetActive(true);
								int levelParam = listParam.LevelMax + listParam.cardLevelMaxExtend;
								it_t.GetComponent<TextMeshProUGUI>().text = UnitDetail.AppendColorTag(levelParam.ToString(), UnitDetail.GetColorByLevelMaxExtend(listParam.cardLevelMaxExtend));
							}
							else
							{
								it_t.gameObject.SetActive(false);
							}
						}
					}
				}
				else if(t.name == "HpArea")
				{
					foreach(Transform it_t in t)
					{
						if(it_t.name == "TextHp")
						{
							if(listParam != null)
							{
								it_t.gameObject.SetActive(true);
								// HP and attack are computed at the target level so the two panels
								// can be compared side by side.
								var paramHP = GameManager.Instance.UnitMaster.GetLife(listParam.ListID, listParam.Level + levelUp, listParam.Resonance);
								it_t.GetComponent<TextMeshProUGUI>().text = paramHP.ToString();
							}
							else
							{
								it_t.gameObject.SetActive(false);
							}
						}
						else if(it_t.name == "PanelHp")
						{
							foreach(Transform itt_t in it_t)
							{
								if(itt_t.name == "TextHpPlus")
								{
									if(listParam != null)
									{
										itt_t.gameObject.SetActive(true);
										var ReinforceHp = GameManager.Instance.UnitMaster.GetUnit(listParam.ListID).ReinforceLife;
										// The bonus depends only on resonance, so it equals the
										// value in the before panel.
										var currentHp = GameManager.Instance.UnitMaster.CalcReinforceLife(listParam.ListID, listParam.Resonance);
										itt_t.GetComponent<TextMeshProUGUI>().text = "(+" + currentHp.ToString() + ")";
										itt_t.gameObject.SetActive((currentHp > 0) ? true : false);
									}
									else
									{
										itt_t.gameObject.SetActive(false);
									}
								}
							}
						}
					}
				}
				else if(t.name == "AtkArea")
				{
					foreach(Transform it_t in t)
					{
						if(it_t.name == "TextAtk")
						{
							if(listParam != null)
							{
								it_t.gameObject.SetActive(true);
								var paramAttack = GameManager.Instance.UnitMaster.GetPower(listParam.ListID, listParam.Level + levelUp, listParam.Resonance);
								it_t.GetComponent<TextMeshProUGUI>().text = paramAttack.ToString();
							}
							else
							{
								it_t.gameObject.SetActive(false);
							}
						}
						else if(it_t.name == "PanelAtk")
						{
							foreach(Transform itt_t in it_t)
							{
								if(itt_t.name == "TextAtkPlus")
								{
									if(listParam != null)
									{
										itt_t.gameObject.SetActive(true);
										var ReinforceAttack = GameManager.Instance.UnitMaster.GetUnit(listParam.ListID).ReinforcePower;
										var currentAttack = GameManager.Instance.UnitMaster.CalcReinforcePower(listParam.ListID, listParam.Resonance);
										itt_t.GetComponent<TextMeshProUGUI>().text = "(+" + currentAttack.ToString() + ")";
										itt_t.gameObject.SetActive((currentAttack > 0) ? true : false);
									}
									else
									{
										itt_t.gameObject.SetActive(false);
									}
								}
							}
						}
					}
				}
				else if(t.name == "KyomeiArea")
				{
					foreach(Transform it_t in t)
					{
						if(it_t.name == "PanelKyomei") {
							foreach(Transform itt_t in it_t) {
								if(itt_t.name == "TextKyomeiPlus") {
									if(listParam != null) {
										itt_t.gameObject.SetActive(true);
										itt_t.GetComponent<TextMeshProUGUI>().text = "+" + listParam.Resonance.ToString();
										itt_t.gameObject.SetActive((listParam.Resonance > 0) ? true : false);
									} else {
										itt_t.gameObject.SetActive(false);
									}
								}
							}
						}
					}
				}
				else if(t.name == "RarityIcon")
				{
					if(listParam != null)
					{
						t.gameObject.SetActive(true);
						t.GetComponent<Image>().sprite = sceneManager.spriteRarityIcons[sceneManager.GetRarity(listParam.Rarity)];
					}
					else
					{
						t.gameObject.SetActive(false);
					}
				}

			}
		}

		/// <summary>
		/// Writes the given value, which can be negative, into the TextPowerUpPoint child and shows
		/// the container.
		/// </summary>
		public void SetPowerUpAfterPoint(int point)
		{
			objPowerUpAfterPoint.SetActive(true);
			foreach(Transform t in objPowerUpAfterPoint.transform)
			{
				if(t.name == "TextPowerUpPoint")
				{
					t.GetComponent<TextMeshProUGUI>().text = point.ToString();
				}
			}
		}

		public void SetPowerPoint(int point)
		{
			// Index 0 selects the yellow tag when the held currency covers point, index 1 the red
			// tag when it does not.
			var colorIndex = (GameManager.Instance.GameData.userGameMoneyList["5"].currentValue >= point) ? 0 : 1;
			var colors = new string[]{"<color=#f2ff60>", "<color=#ff5656>"};
			objPowerPoint.SetActive(true);
			string str = "必要強化Pt:\n" + colors[colorIndex] + point.ToString() + "</color>\n";
			objPowerPoint.GetComponentInChildren<TextMeshProUGUI>().text = str;
		}

		public void SetButtonPowerUp(bool flag)
		{
			sceneManager.SetButtonEnable(objButtonPowerUpAction, true, flag);
		}

		/// <summary>
		/// Returns how many levels the current step will actually grant. It starts from 1, 5 or the
		/// distance to the cap, limits five to the remaining distance, then counts down to the
		/// largest count whose cost the held currency covers. If no count is affordable the start
		/// value is kept, so callers then see a cost above the currency; with no unit it returns 1.
		/// </summary>
		public int GetUpLevel(int list_id)
		{
			var listParam = sceneManager.GetUnitListParam(list_id);
			int levelUp = 1;
			if(listParam != null)
			{
				if(powerUpType == PowerUpTypeLevel5)
				{
					levelUp = 5;
					if(listParam.LevelMax + listParam.cardLevelMaxExtend - listParam.Level < levelUp)
					{
						levelUp = listParam.LevelMax + listParam.cardLevelMaxExtend - listParam.Level;
					}
				}
				else if(powerUpType == PowerUpTypeLevelMax)
				{
					levelUp = listParam.LevelMax + listParam.cardLevelMaxExtend - listParam.Level;
				}

				// Example: Level 48, cap 50, five-level step: levelUp starts at 5, is limited to
				// 2, then i = 2 is tried before i = 1.
				for(int i = levelUp; i > 0; i--)
				{
					var cost = GameManager.Instance.UnitMaster.GetPowerUpCost(listParam.Level, listParam.Level + i, (int)listParam.Rarity);
					if(GameManager.Instance.GameData.userGameMoneyList["5"].currentValue >= cost)
					{
						levelUp = i;
						break;
					}
				}

				//LVをMaxにしても次の上限にはならないため
				if(listParam.Level + levelUp > listParam.LevelMax + listParam.cardLevelMaxExtend)
				{
					levelUp = listParam.LevelMax + listParam.cardLevelMaxExtend - listParam.Level;
				}
			}
			return levelUp;
		}
	}
}
