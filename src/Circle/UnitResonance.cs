/*
 * Runs the unit resonance flow: it shows a confirmation popup comparing the unit's current stats
 * with a preview of the next resonance level, sends the request to the server, applies the result
 * to local game data, and then shows a result popup followed by an item-received popup.
 * SetResonanceConf opens the flow and stores listId, which every later callback and button handler
 * reads. On success the chain runs CallbackUnitResonance, CllbackEffectEnd, SetResonancePopUp,
 * ButtonCloceResonancePopUp and CallbackCloseResonancePopUp in that order. The back button mode
 * pushed in ButtonResonance is popped either on a non-tutorial error or at the very end of the
 * chain.
 */
namespace Circle {
	using UnityEngine;
	using UnityEngine.UI;
	using TMPro;
	using System.Collections.Generic;
	using UnitMaster = Circle.Data.UnitMaster;
	using Circle.MainGame;
	using Circle.Common;
	using Circle.Data;
	using Circle.Common.SCWeb;

	/// <summary>
	/// Stat panels are filled by walking child transforms by name, so the prefab's child names must
	/// match the strings compared here or that field stays unchanged.
	/// </summary>
	public class UnitResonance : MonoBehaviour {

		/// <summary>
		/// These texts go into objAfterError's label: Item when the unit owns none of the needed
		/// material, Max when no next resonance row exists, and Rarity when the unit is below SR.
		/// </summary>
		public const string MessageResonanceErrorItem = "共鳴素材が不足";
		public const string MessageResonanceErrorMax = "共鳴値が既にMAXです";
		public const string MessageResonanceErrorRarity = "共鳴素材では共鳴できません";

		//scene manager
		public Unit sceneManager;

		/// <summary>
		/// The result popup shown after a successful resonance; its OK button stays disabled until
		/// its open animation completes.
		/// </summary>
		public GameObject objResonancePopUp;
		public GameObject objButtonResonancePopUpOK;

		public GameObject objTextUnitName;
		public GameObject objUnitIcon;

		/// <summary>
		/// The before panel shows current values, the after panel shows the preview for Resonance +
		/// 1, and objAfterError replaces or sits beside the preview when resonance is not possible.
		/// </summary>
		public GameObject objBeforeUnitParam;
		public GameObject objAfterUnitParam;
		public GameObject objAfterError;

		public GameObject objButtonResonanceAction;
		public GameObject objTextMessage;
		public GameObject objTextItemNumTitle;
		public GameObject objTextItemNum;

		public GameObject objTextAfterUnitName;
		public GameObject objAfterUnitIcon;
		public GameObject objAfterParam;

		//特効文字列
		public GameObject objTokkouMsg;
		public GameObject objAfterTokkouMsg;

		//表示中のキャラ
		public int listId;

		// 開く演出が終わったかどうか
		private bool isPopupOpenCompleted = false;

		//  キャラ強化画面の表示
		public void SetResonanceConf(int list_id) {
			// A tutorial step waiting on this popup has its highlight objects reset before the
			// popup appears.
			if (sceneManager.classTutorialProcess.GetProccesType() == (int)TutorialProcessType.UnitResonance) {
				sceneManager.classTutorialProcess.ResetObject ();
			}
			UnitListParam unit = sceneManager.GetUnitListParam (list_id);

			// Every later callback reads this field instead of a parameter, so it must be set
			// before the popup opens.
			this.listId = list_id;
			//共鳴状態による変更
			SetBeforeUnitParam (list_id);
			SetAfterUnitParam (list_id);
			// Flicking between units is turned off while the popup is up; ButtonCloseResonance and
			// CallbackCloseResonancePopUp turn it back on.
			this.sceneManager.objUnitDetail.GetComponent<UnitDetail> ().SetFlickFlag (false);

			// Cleared before ShowPopup and set again in the open callback, so the close button
			// does nothing during the open animation.
			this.isPopupOpenCompleted = false;
			SoundManager.Instance.Play ("se_popup_02");
			this.gameObject.GetComponent<UnitBasePopup> ().ShowPopup (this.CallbackOpenResonancePopUp);
		}
		// 開いたときのコールバック
		public void CallbackOpenResonancePopUp() {
			// Marks the end of the open animation, which lets ButtonCloseResonance act.
			this.isPopupOpenCompleted = true;
			// The tutorial moves on only after the popup is fully open, so its next highlight
			// targets visible objects.
			if (this.gameObject.transform.root.gameObject.GetComponent<Unit> ().classTutorialProcess.GetIsTutorialProcess ()) {
				this.sceneManager.classTutorialProcess.GotoNextProcessCallback ();
			}
		}
		public void ButtonCloseResonance() {
			// いま開いてる最中だったらスルー
			if (!this.isPopupOpenCompleted) {
				return;
			}

			SoundManager.Instance.Play ("se_cancel_01");

			this.sceneManager.objUnitDetail.GetComponent<UnitDetail> ().SetFlickFlag (true);

			this.gameObject.GetComponent<UnitBasePopup>().ClosePopup(null);
		}

		//  共鳴PopUpの表示
		public void ButtonResonance() {
			SoundManager.Instance.Play ("se_ok_03");

			// The loading overlay stays up until CallbackUnitResonance hides it, whether the
			// request succeeds or fails.
			Common.PopupManager.ShowNowLoading (true);

			// GotoNextProcessの前に送信なのでチュートリアル進捗が飛んでしまう。
			this.sceneManager.classTutorialProcess.GotoNextProcess (TutorialProcessType.UnitResonanceYesButton);

			// Matched by the Pop in CallbackCloseResonancePopUp, after the item-received popup
			// closes, or by the Pop on a failed request outside the tutorial.
			BackButtonManager.Push(BackButtonManager.BackMode.UnitResonance);

			// The server does the resonance; the local data is updated only in the callback after
			// success.
			NetworkSCWebManager.Instance.UnitReinforce ( this.listId , CallbackUnitResonance );
		}

		public void CallbackUnitResonance( NwSCWebRequestBase req ){
			// Any error code leaves local data untouched and returns before the material count and
			// stats change.
			if( req.ErrorCode != NetworkSCWebError.NoError ){
				Circle.Common.PopupManager.ShowNowLoading (false);
				SoundManager.Instance.Play ("se_popup_01");

				// In the tutorial the OK button resends the same request and shows the loading
				// overlay again, so this repeats until the server succeeds; the back button mode
				// is not popped here.
				if (this.gameObject.transform.root.gameObject.GetComponent<Unit> ().classTutorialProcess.GetIsTutorialProcess ()) {
					// チュートリアル中のサーバーエラーはリトライ
					PopupManager.Instance.ShowPopup ("エラー", req.ErrorMessage + "\nリトライします", PopupMode.OK, ( int result) => {
						SoundManager.Instance.Play ("se_ok_03");
						PopupManager.ShowNowLoading (true);
						NetworkSCWebManager.Instance.UnitReinforce ( this.listId , CallbackUnitResonance );
					});

				} else {
					// Outside the tutorial the flow ends here, so the Push from ButtonResonance is
					// balanced now.
					BackButtonManager.Pop();
					PopupManager.Instance.ShowPopup ("エラー", req.ErrorMessage, PopupMode.CloseCloseIcon, ( int result) => {
						SoundManager.Instance.Play ("se_cancel_01");
                    });
                }
				return;
			}

			// レアリティによって、共鳴素材量の減少。
			UnitListParam unit = sceneManager.GetUnitListParam( this.listId );
			// The local material count is reduced by one to match the server; for an SR-range unit
			// the key is 55 and the "55" entry drops by one.
			int key = GetResonanceItemKey (unit.Rarity);
			--GameManager.Instance.GameData.userGameMoneyList[key.ToString ()].currentValue;


			//共鳴回数の増加.
			++unit.Resonance;

			//体力の減少.
			int reinforceLife = GameManager.Instance.UnitMaster.GetUnit (unit.ListID).ReinforceLife;
			// Hit points are recomputed from the master data for the new resonance count, so the
			// value is absolute rather than an increment on the old one.
			unit.HitPoint = GameManager.Instance.UnitMaster.GetLife (unit.ListID, unit.Level, unit.Resonance);

			//共鳴で攻撃力の増加.
			int reinforcePower = GameManager.Instance.UnitMaster.GetUnit (unit.ListID).ReinforcePower;
			// Attack is recomputed in the same way as hit points, from level and the already
			// incremented Resonance.
			unit.Attack = GameManager.Instance.UnitMaster.GetPower (unit.ListID, unit.Level, unit.Resonance);

			//次のExp
			unit.Exp = GameManager.Instance.UnitMaster.GetPowerUpCost (1, unit.Level, (int)unit.Rarity);
			// Exp becomes the cost from level 1 to the current level, and NextExp the cost of the
			// next single level; at Level 10 these are GetPowerUpCost(1, 10, r) and
			// GetPowerUpCost(10, 11, r).
			unit.NextExp = GameManager.Instance.UnitMaster.GetPowerUpCost (unit.Level, unit.Level + 1, (int)unit.Rarity);
		   
		   // 情報の保存
			for (int i = 0; i < GameManager.Instance.GameData.userUnitList.Count; i++) {
				// The changed values are copied into the saved unit list entry with the same id;
				// the loop stops at the first match.
				if (unit.ListID == GameManager.Instance.GameData.userUnitList[i].id) {
					GameManager.Instance.GameData.userUnitList[i].unitLevel = unit.Level;
					GameManager.Instance.GameData.userUnitList[i].life	  = unit.HitPoint;
					GameManager.Instance.GameData.userUnitList[i].power	  = unit.Attack;
		            GameManager.Instance.GameData.userUnitList[i].currentExp = unit.Exp;
					GameManager.Instance.GameData.userUnitList[i].nextExp	   = unit.NextExp;            
		            GameManager.Instance.GameData.userUnitList[i].reinforceCount = unit.Resonance;
					break;
				}
			}

			//unitの状態による変更.
			this.sceneManager.SceneInit (false);

			// SceneInit rebuilds the unit screen from the updated data before the overlay is
			// removed.
			Circle.Common.PopupManager.ShowNowLoading(false);

			//エフェクト.
			if (this.sceneManager.effectAnimationFlag == true) {
				// Both branches end in CllbackEffectEnd; with the effect on, the result popup
				// waits for the animation.
				this.sceneManager.SetEffectResonance (this.listId, CllbackEffectEnd);
			} else {
				CllbackEffectEnd ();
			}
				
		}
		/// <summary>
		/// The effect callback only forwards the stored listId to the result popup.
		/// </summary>
		public void CllbackEffectEnd() {
			this.SetResonancePopUp (this.listId);
		}

		//  共鳴完了PopUpの表示
		public void SetResonancePopUp(int list_id) {
		//unit共鳴後の値を取得.
			UnitListParam unit = sceneManager.GetUnitListParam (list_id);

		//名前
			this.objTextAfterUnitName.GetComponent<TextMeshProUGUI>().text = GameManager.Instance.UnitMaster.GetUnit(unit.ListID).Name;

		//アイコン画像
			this.objAfterUnitIcon.GetComponent<Image>().sprite = GameManager.Instance.UnitIconImageMaster.GetImage (unit.ImageID);

		//共鳴のパラメータUI値
			//特効
			SetTokkouMessage( this.objAfterTokkouMsg, unit.ListID, unit.Level, unit.Resonance - 1, unit.Resonance ); 	

			// Resonance has already been incremented by CallbackUnitResonance, so the bonus
			// message above compares Resonance - 1 with Resonance, and the stats below are the new
			// values.
			foreach (Transform child0 in this.objAfterParam.transform) {
				if (child0.name == "KyomeiArea") {
					foreach (Transform child1 in child0) {
						if (child1.name == "PanelKyomei") {
							foreach (Transform child2 in child1) {
								if (child2.name == "TextKyomeiPlus") {
									if (unit != null) {
										child2.gameObject.SetActive (true);
										// The result popup writes the count in parentheses, unlike
										// the "+n" format in the before and after panels.
										child2.GetComponent<TextMeshProUGUI> ().text = "(+" + unit.Resonance.ToString () + ")";
									} else {
										child2.gameObject.SetActive (false);
									}
								}
							}
						}
					}
				} else if (child0.name == "HpArea") {
					foreach (Transform child1 in child0) {
						if (child1.name == "TextHp") {
							if (unit != null) {
								child1.gameObject.SetActive (true);
								int _hp = GameManager.Instance.UnitMaster.GetLife (unit.ListID, unit.Level, unit.Resonance);
								child1.GetComponent<TextMeshProUGUI> ().text = _hp.ToString ();
							} else {
								child1.gameObject.SetActive (false);
							}
						} else if (child1.name == "PanelHp") {
							foreach (Transform child2 in child1) {
								if (child2.name == "TextHpPlus") {
									if (unit != null) {
										child2.gameObject.SetActive (true);
										int _baseReinforce = GameManager.Instance.UnitMaster.GetUnit (unit.ListID).ReinforceLife;
										// The bonus from resonance alone is shown in parentheses
										// and hidden when it is 0.
										int _hp = GameManager.Instance.UnitMaster.CalcReinforceLife (unit.ListID, unit.Resonance);
										child2.GetComponent<TextMeshProUGUI> ().text = "(+" + _hp.ToString () + ")";
										child2.gameObject.SetActive (_hp >= 1 );
									} else {
										child2.gameObject.SetActive (false);
									}
								}
							}
						}
					}
				} else if (child0.name == "AtkArea") {
					foreach (Transform child1 in child0) {
						if (child1.name == "TextAtk") {
							if (unit != null) {
								child1.gameObject.SetActive (true);
								int _atk = GameManager.Instance.UnitMaster.GetPower (unit.ListID, unit.Level, unit.Resonance);
								child1.GetComponent<TextMeshProUGUI> ().text = _atk.ToString ();
							} else {
								child1.gameObject.SetActive (false);
							}
						} else if (child1.name == "PanelAtk") {
							foreach (Transform child2 in child1) {
								if (child2.name == "TextAtkPlus") {
									if (unit != null) {
										child2.gameObject.SetActive (true);
										int _baseReinforce = GameManager.Instance.UnitMaster.GetUnit (unit.ListID).ReinforcePower;
										int _power = GameManager.Instance.UnitMaster.CalcReinforcePower (unit.ListID, unit.Resonance);
										child2.GetComponent<TextMeshProUGUI> ().text = "(+" + _power.ToString () + ")";
										child2.gameObject.SetActive (_power >= 1);
									} else {
										child2.gameObject.SetActive (false);
									}
								}
							}
						}
					}
				}
			}

			//PopUp・Unit背景を閉じる
			this.gameObject.GetComponent<UnitBasePopup>().ClosePopup( () =>{
				// Once the confirmation popup has closed, both panels and the unit detail are
				// rebuilt from the new data, so reopening shows the next step.
				SetBeforeUnitParam (this.listId);
				SetAfterUnitParam (this.listId);
				this.sceneManager.UpdateUnitDetail (this.listId);
			});


		//SE
			SoundManager.Instance.Stop("se_overlap_1");
			// The overlap sound is swapped for its second stage as the result popup appears.
			SoundManager.Instance.Play("se_overlap_2");


		//共鳴後PopUpを開く
			this.objButtonResonancePopUpOK.GetComponent<Button>().enabled = false;
			// The OK button stays disabled until the open animation finishes, so
			// ButtonCloceResonancePopUp cannot start a close during it.
			this.objResonancePopUp.GetComponent<UnitBasePopup>().ShowPopup( () =>{
			//OKボタンを有効に
				this.objButtonResonancePopUpOK.GetComponent<Button>().enabled = true;
			});

		
		}
		//  共鳴完了PopUpを閉じる
		public void ButtonCloceResonancePopUp() {
			// Closes the result popup, then opens the item-received popup using the getResults
			// stored in unitReinforceResult, and passes CallbackCloseResonancePopUp as its close
			// callback.
			SoundManager.Instance.Play ("se_cancel_01");
		
			//設定値
			this.objButtonResonancePopUpOK.GetComponent<Button>().enabled = false;
			//animation
			this.objResonancePopUp.GetComponent<UnitBasePopup>().ClosePopup( () =>{
				//アイテム獲得PopUpを開く
				this.sceneManager.objAvatarGetPopUp.GetComponent<AvatarGetPopUp>().SetAvatarGetPopUp (GameManager.Instance.GameData.unitReinforceResult.getResults, 2, sceneManager.objAvatarDetail, this.sceneManager.objMenu, CallbackCloseResonancePopUp);
			});
		}

		/// <summary>
		/// The last step of a successful resonance, run when the item-received popup closes.
		/// </summary>
		public void CallbackCloseResonancePopUp() {
			// チュートリアルなら次に
			if (this.gameObject.transform.root.gameObject.GetComponent<Unit> ().classTutorialProcess.GetIsTutorialProcess ()) {
				// In the tutorial the process advances only once the whole chain has finished.
				this.sceneManager.classTutorialProcess.GotoNextProcessCallback ();
			}

			this.sceneManager.objUnitDetail.GetComponent<UnitDetail>().SetFlickFlag(true);
	        // Power-up points and the power-up scene's current type are re-applied so that scene
	        // reflects the new material counts and stats.
	        this.sceneManager.SetPowerUpPoint();
	        UnitScenePowerUp component = this.sceneManager.objUnitScene[(int) Unit.SceneMode.PowerUp].GetComponent<UnitScenePowerUp>();
	        component.SetPowerUpType(component.powerUpType);

			// Balances the Push from ButtonResonance on the success path.
			BackButtonManager.Pop();
		}

		/// <summary>
		/// Fills the left panel with the unit's current level, stats, resonance count and rarity
		/// icon.
		/// </summary>
		public void SetBeforeUnitParam(int list_id) {
			//unit共鳴状態を表示、存在しなければ非表示.
			UnitListParam unit = sceneManager.GetUnitListParam (list_id);

			//名前
			this.objTextUnitName.GetComponent<TextMeshProUGUI>().text = (unit != null)? GameManager.Instance.UnitMaster.GetUnit(unit.ListID).Name : string.Empty;
			//アイコン画像
			this.objUnitIcon.GetComponent<Image>().sprite = GameManager.Instance.UnitIconImageMaster.GetImage (unit.ImageID);

			// 現在のパラメータ
			foreach (Transform child0 in this.objBeforeUnitParam.transform) {
				// Each branch matches one named area and sets only its known children; children
				// with other names are left unchanged.
				if (child0.name == "LevelArea") {
					foreach (Transform child1 in child0) {
						if (child1.name == "TextLevel") {
							if (unit != null) {
								child1.gameObject.SetActive (true);
								child1.GetComponent<TextMeshProUGUI> ().text = unit.Level.ToString ();
							} else {
								child1.gameObject.SetActive (false);
							}
						} else if (child1.name == "TextLevelMax") {
							if (unit != null) {
								child1.gameObject.SetActive (true);
								// The shown cap adds cardLevelMaxExtend to LevelMax, and its color
								// depends on the extension amount.
								child1.GetComponent<TextMeshProUGUI> ().text = UnitDetail.AppendColorTag((unit.LevelMax + unit.cardLevelMaxExtend).ToString(),
									UnitDetail.GetColorByLevelMaxExtend(unit.cardLevelMaxExtend));
							} else {
								child1.gameObject.SetActive (false);
							}
						}
					}
				} else if (child0.name == "HpArea") {
					foreach (Transform child1 in child0) {
						if (child1.name == "TextHp") {
							if (unit != null) {
								child1.gameObject.SetActive (true);
								int _hp = GameManager.Instance.UnitMaster.GetLife (unit.ListID, unit.Level, unit.Resonance);
								child1.GetComponent<TextMeshProUGUI> ().text = _hp.ToString ();
							} else {
								child1.gameObject.SetActive (false);
							}
						} else if (child1.name == "PanelHp") {
							foreach (Transform child2 in child1) {
								if (child2.name == "TextHpPlus") {
									if (unit != null) {
										child2.gameObject.SetActive (true);
										int _baseReinforce = GameManager.Instance.UnitMaster.GetUnit (unit.ListID).ReinforceLife;
										int _hp = GameManager.Instance.UnitMaster.CalcReinforceLife (unit.ListID, unit.Resonance);
										child2.GetComponent<TextMeshProUGUI> ().text = "(+" + _hp.ToString () + ")";
										// The resonance bonus label is set first and then hidden
										// when the bonus is below 1, for example at Resonance 0.
										child2.gameObject.SetActive (_hp >= 1);
									} else {
										child2.gameObject.SetActive (false);
									}
								}
							}
						}
					}
				} else if (child0.name == "AtkArea") {
					foreach (Transform child1 in child0) {
						if (child1.name == "TextAtk") {
							if (unit != null) {
								child1.gameObject.SetActive (true);
								int _atk = GameManager.Instance.UnitMaster.GetPower (unit.ListID, unit.Level, unit.Resonance);
								child1.GetComponent<TextMeshProUGUI> ().text = _atk.ToString ();
							} else {
								child1.gameObject.SetActive (false);
							}
						} else if (child1.name == "PanelAtk") {
							foreach (Transform child2 in child1) {
								if (child2.name == "TextAtkPlus") {
									if (unit != null) {
										child2.gameObject.SetActive (true);
										int _baseReinforce = GameManager.Instance.UnitMaster.GetUnit (unit.ListID).ReinforcePower;
										int _power = GameManager.Instance.UnitMaster.CalcReinforcePower (unit.ListID, unit.Resonance);
										child2.GetComponent<TextMeshProUGUI> ().text = "(+" + _power.ToString () + ")";
										child2.gameObject.SetActive (_power >= 1);
									} else {
										child2.gameObject.SetActive (false);
									}
								}
							}
						}
					}
				} else if (child0.name == "KyomeiArea") {
					foreach (Transform child1 in child0) {
						if (child1.name == "PanelKyomei") {
							foreach (Transform child2 in child1) {
								if (child2.name == "TextKyomeiPlus") {
									if (unit != null) {
										child2.gameObject.SetActive (true);
										child2.GetComponent<TextMeshProUGUI> ().text = "+" + unit.Resonance.ToString ();
										// With no resonance yet the "+n" label is hidden, so a
										// fresh unit shows no "+0".
										child2.gameObject.SetActive (unit.Resonance >= 1); 
									} else {
										child2.gameObject.SetActive (false);
									}
								}
							}
						}
					}
		        } else if (child0.name == "RarityIcon") {
		            if (unit != null) {
		                child0.gameObject.SetActive(true);
		                // GetRarity maps the unit's rarity to an index into spriteRarityIcons.
		                child0.GetComponent<Image>().sprite = this.sceneManager.spriteRarityIcons[this.sceneManager.GetRarity(unit.Rarity)];
		            } else {
		                child0.gameObject.SetActive(false);
		            }
		        }
			}
		}

		/// <summary>
		/// Fills the right panel with a preview for Resonance + 1, or shows an error and disables
		/// the action button when resonance is not possible.
		/// </summary>
		public void SetAfterUnitParam(int list_id) {
			UnitListParam unit = sceneManager.GetUnitListParam (list_id);
			//値のリセット.
			this.objAfterUnitParam.SetActive (true);
			this.SetButtonAction (true);
			this.objAfterError.SetActive (false);
			this.objTextMessage.SetActive (true);
			this.objTextItemNumTitle.SetActive (true);
			this.objTextItemNum.SetActive (true);
			this.objTokkouMsg.SetActive (false);

			//共鳴不可確認.
			if ((int)unit.Rarity < (int)UnitMaster.Rarity.SR) {
				this.objAfterUnitParam.SetActive (false);
				this.objAfterError.SetActive (true);
				this.objAfterError.GetComponentInChildren<TextMeshProUGUI>().text = MessageResonanceErrorRarity;
				this.objTextMessage.SetActive (false);
				this.objTextItemNumTitle.SetActive (false);
				this.objTextItemNum.SetActive (false);
				this.objTokkouMsg.SetActive (false);
				this.SetButtonAction (false);
				return;
			}

			//共鳴値Max.
			UnitMaster.UnitReinforce nextReinforce = GameManager.Instance.UnitMaster.GetUnitReinforce (unit.ListID, unit.Resonance + 1);
			if (nextReinforce == null) {
				this.objAfterUnitParam.SetActive (false);
				this.objAfterError.SetActive (true);
				this.objAfterError.GetComponentInChildren<TextMeshProUGUI>().text = MessageResonanceErrorMax;
				this.objTextMessage.SetActive (false);
				this.objTextItemNumTitle.SetActive (false);
				this.objTextItemNum.SetActive (false);
				this.objTokkouMsg.SetActive (false);
				this.SetButtonAction (false);
				return;
			}

		//共鳴後値
			int _Resonance = unit.Resonance + 1;



		//共鳴に必要なアイテムは Rarityごとに分かれます。
			Debug.Log("unit.Rarity = " + unit.Rarity);
			// SR and UR units use different materials; the key selects both the master entry for
			// the name and unit and the user's count.
			int key = GetResonanceItemKey(unit.Rarity);
			string itemName = GameManager.Instance.ItemGameMoneyMaster.GetItemGameMoney (key).Name;
			string itemUnit = GameManager.Instance.ItemGameMoneyMaster.GetItemGameMoney (key).Unit;
			// The label prefix is SR only for key 55; any other key is labeled UR.
			string rarityStr = (key == 55? "SR":"UR");
			this.objTextMessage.GetComponent<TextMeshProUGUI>().text = rarityStr + itemName + "を1" + itemUnit + "使用して、強制的に共鳴しますか？";

			int num = GetResonanceItemNum(unit.Rarity);
			this.objTextItemNum.GetComponent<TextMeshProUGUI>().text = num.ToString();
			// The owned count is red when it is 0 or less and blue otherwise.
			this.objTextItemNum.GetComponent<TextMeshProUGUI>().color = (num <= 0? new Color32(230, 55, 55, 255) : new Color32(67, 143, 191, 255));

		//共鳴不足
			if (num <= 0) {
				// With no material the button is disabled and the error is shown, but there is no
				// return, so the preview values below are still filled in.
				SetButtonAction (false);
				this.objAfterError.SetActive (true);
				this.objAfterError.GetComponentInChildren<TextMeshProUGUI>().text = MessageResonanceErrorItem + "\n";
			}



			//特効文言を表示
			SetTokkouMessage( this.objTokkouMsg, unit.ListID, unit.Level, unit.Resonance, _Resonance );

		//パラメータUI値
			foreach (Transform child0 in this.objAfterUnitParam.transform) {
				// The same name-based walk as SetBeforeUnitParam, with _Resonance (current + 1) in
				// place of unit.Resonance for stats and the count.
				if (child0.name == "LevelArea") {
					foreach (Transform child1 in child0) {
						if (child1.name == "TextLevel") {
							if (unit != null) {
								child1.gameObject.SetActive (true);
								child1.GetComponent<TextMeshProUGUI> ().text = unit.Level.ToString ();
							} else {
								child1.gameObject.SetActive (false);
							}
						} else if (child1.name == "TextLevelMax") {
							if (unit != null) {
								child1.gameObject.SetActive (true);
								child1.GetComponent<TextMeshProUGUI> ().text = UnitDetail.AppendColorTag((unit.LevelMax + unit.cardLevelMaxExtend).ToString(),
									UnitDetail.GetColorByLevelMaxExtend(unit.cardLevelMaxExtend));
							} else {
								child1.gameObject.SetActive (false);
							}
						}
					}
				} else if (child0.name == "HpArea") {
					foreach (Transform child1 in child0) {
						if (child1.name == "TextHp") {
							if (unit != null) {
								child1.gameObject.SetActive (true);
								int _hp = GameManager.Instance.UnitMaster.GetLife (unit.ListID, unit.Level, _Resonance);
								child1.GetComponent<TextMeshProUGUI> ().text = _hp.ToString ();
							} else {
								child1.gameObject.SetActive (false);
							}
						} else if (child1.name == "PanelHp") {
							foreach (Transform child2 in child1) {
								if (child2.name == "TextHpPlus") {
									if (unit != null) {
										child2.gameObject.SetActive (true);
										int _baseReinforce = GameManager.Instance.UnitMaster.GetUnit (unit.ListID).ReinforceLife;
										int _hp = GameManager.Instance.UnitMaster.CalcReinforceLife (unit.ListID, _Resonance);
										child2.GetComponent<TextMeshProUGUI> ().text = "(+" + _hp.ToString () + ")";
										child2.gameObject.SetActive (_hp >= 1);
									} else {
										child2.gameObject.SetActive (false);
									}
								}
							}
						}
					}
				} else if (child0.name == "AtkArea") {
					foreach (Transform child1 in child0) {
						if (child1.name == "TextAtk") {
							if (unit != null) {
								child1.gameObject.SetActive (true);
								int _atk = GameManager.Instance.UnitMaster.GetPower (unit.ListID, unit.Level, _Resonance);
								child1.GetComponent<TextMeshProUGUI> ().text = _atk.ToString ();
							} else {
								child1.gameObject.SetActive (false);
							}
						} else if (child1.name == "PanelAtk") {
							foreach (Transform child2 in child1) {
								if (child2.name == "TextAtkPlus") {
									if (unit != null) {
										child2.gameObject.SetActive (true);
										int _baseReinforce = GameManager.Instance.UnitMaster.GetUnit (unit.ListID).ReinforcePower;
										int _power = GameManager.Instance.UnitMaster.CalcReinforcePower (unit.ListID, _Resonance);
										child2.GetComponent<TextMeshProUGUI> ().text = "(+" + _power.ToString () + ")";
										child2.gameObject.SetActive (_power >= 1);
									} else {
										child2.gameObject.SetActive (false);
									}
								}
							}
						}
					}
				} else if (child0.name == "KyomeiArea") {
					foreach (Transform child1 in child0) {
						if (child1.name == "PanelKyomei") {
							foreach (Transform child2 in child1) {
								if (child2.name == "TextKyomeiPlus") {
									if (unit != null) {
										child2.gameObject.SetActive (true);
										// _Resonance is at least 1 here, so this label is always
										// shown in the preview.
										child2.GetComponent<TextMeshProUGUI> ().text = "+" + _Resonance.ToString ();
										child2.gameObject.SetActive (_Resonance >= 1); 
									} else {
										child2.gameObject.SetActive (false);
									}
								}
							}
						}
					}
				} else if (child0.name == "RarityIcon") {
					if (unit != null) {
						child0.gameObject.SetActive(true);
						child0.GetComponent<Image>().sprite = this.sceneManager.spriteRarityIcons[this.sceneManager.GetRarity(unit.Rarity)];
					} else {
						child0.gameObject.SetActive(false);
					}
				}
			}
		}

		/// <summary>
		/// The button is made unclickable by disabling the Button component, and both its image and
		/// its text are greyed out to match.
		/// </summary>
		public void SetButtonAction(bool flag) {
			//Button活性化
			this.objButtonResonanceAction.GetComponent<Button>().enabled = flag;
			//表示の明暗化
			this.objButtonResonanceAction.GetComponent<Image>().color = (!flag)? Color.gray : Color.white;
			this.objButtonResonanceAction.GetComponentInChildren<TextMeshProUGUI>().color = (!flag)? Color.gray : Color.white;
		}




		// レアリティで引く素材を判定
		public int GetResonanceItemKey(UnitMaster.Rarity rarity) {
			// UR ranges are checked first, then SR ranges; a rarity outside both gives -1.
			if (UnitMaster.Rarity.URMin <= rarity && rarity <= UnitMaster.Rarity.URMax) {
				return 56;
			} else if (UnitMaster.Rarity.SRMin <= rarity && rarity <= UnitMaster.Rarity.SRMax) {
				return 55;
			} else {
				return -1;
			}
		}


		/// <summary>
		/// Returns how many of the rarity's material the user owns.
		/// </summary>
		public int GetResonanceItemNum( UnitMaster.Rarity rarity ){
			
			int key = GetResonanceItemKey (rarity);

			// A missing entry counts as 0, which SetAfterUnitParam treats as not enough material.
			if (GameManager.Instance.GameData.userGameMoneyList.ContainsKey (key.ToString ()) == true) {
				return GameManager.Instance.GameData.userGameMoneyList [key.ToString ()].currentValue;
			}

			return 0;
		}


		// 特効表示
		public void SetTokkouMessage ( GameObject obj, int unitId, int level, int beforeReinforce, int afterReinforce ) {		
			// The message object is shown only for bonus units, and its text is set only in that
			// case.
			bool flag = GameManager.Instance.UnitMaster.IsBonusUnit (unitId);

			obj.SetActive (flag);

			Debug.Log("beforeReinforce = " + beforeReinforce);
			Debug.Log("afterReinforce = " + afterReinforce);
			
			if (flag) {
				List<UnitBonusDetail> list = GameManager.Instance.GameData.unitBonusList[unitId].unitBonusDetail;
				// If any bonus detail has pointScale above 0, the message shows the point rate;
				// otherwise it shows the power rate against the unit's element.
				bool is_point_up = (list.FindIndex ((detail) => {return detail.pointScale > 0;} ) >= 0);

				if(is_point_up) {				
					float beforeRate = GameManager.Instance.UnitMaster.GetBonusPointRate(unitId, level, beforeReinforce);
					float afterRate =  GameManager.Instance.UnitMaster.GetBonusPointRate(unitId, level, afterReinforce);

					Debug.Log("beforePointUp = " + beforeRate);
					Debug.Log("afterPointUp = " + afterRate);
					string pointColor = "<color=#fca823>探索イベント</color>";
					// Rates are formatted to one decimal, so 1.25 and 1.5 appear as "1.3" and
					// "1.5" before the arrow.
					string text = string.Format ("{0}のポイントが{1}倍→{2}倍に効果<size=40>UP!!</size>", pointColor, beforeRate.ToString ("F1"), afterRate.ToString ("F1"));
					obj.GetComponentInChildren<TextMeshProUGUI> ().text = text;

				} else {
					UnitMaster.Element  element = GameManager.Instance.UnitMaster.GetUnit(unitId).Element;
					// Both power rates have 0.5 added before display; a GetBonusPowerRate result
					// of 1.0 is shown as 1.5.
					float beforeRate = GameManager.Instance.UnitMaster.GetBonusPowerRate(unitId, level, beforeReinforce) + 0.5f;
					float afterRate =  GameManager.Instance.UnitMaster.GetBonusPowerRate(unitId, level, afterReinforce) + 0.5f;

					Debug.Log("beforePowerUp = " + beforeRate);
					Debug.Log("afterPowerUp = " + afterRate);
					// The element value is reduced by 1 to index UnitTokkouElement, so element 1
					// uses entry 0.
					string text = string.Format ("{0}に対して{1}倍→{2}倍に効果<size=40>UP!!</size>", UnitDetail.UnitTokkouElement[((int)element-1)], beforeRate.ToString ("F1"), afterRate.ToString ("F1"));
					obj.GetComponentInChildren<TextMeshProUGUI> ().text = text;
				}
			}
		}
	}
}
