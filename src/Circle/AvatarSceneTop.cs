/*
 * Runs the top page of the avatar scene, which shows five outfit sets in a carousel: a sliding
 * icon strip, a set counter and five avatar copies placed around the current set. Init sets up the
 * buttons and builds the avatars, calling CreateAvatar before SetAvatarView. Paging comes from the
 * arrow buttons or from a horizontal flick read in Update, and both go through ButtonDeckNext or
 * ButtonDeckReview. Those change sceneManager.deckIndex first, then tween the strip and the avatar
 * slots, and deckMoveFlag blocks further paging until all ten slot tweens have reported back. Most
 * Set* methods take a flag that, when true, repeats the same update on the AvatarSceneCustom
 * component at objAvatarScene[1], passing false to it.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using TMPro;

namespace Circle {
	public class AvatarSceneTop : MonoBehaviour {
		public Avatar sceneManager;

		// 各種設定
		public GameObject objTopDeck; // アバターシーントップ画面用デッキの処理
		/// <summary>
		/// The strip x for set n is DeckDefaultX - DeckWidth * n, so set index 2 puts the strip at
		/// -330 - 1320 = -1650.
		/// </summary>
		public const float DeckDefaultX = -330f;
		public const float DeckWidth = 660f;

		public GameObject objTopDeckNum; // セットの処理
		/// <summary>
		/// One entry per set, using the same index i as sceneManager.avatarParam[i] in
		/// SetDeckImage.
		/// </summary>
		public GameObject[] objUnitTopDecks;

		public GameObject[] objButtonTopPartsTypeTab; // パーツタブ
		public GameObject objButtonTopStyleTab; // ファッションタブ
		public GameObject objButtonTopAcceTab; // アクセタブ

		// 個人データ
		private GameObject[] objAvatarView = new GameObject[5];
		/// <summary>
		/// Hidden template avatars, one per set, built by CreateAvatar and cloned by SetAvatarView;
		/// objAvatarView above holds the five visible clones.
		/// </summary>
		private GameObject[] objAvatarViewTemp = new GameObject[5];
		/// <summary>
		/// Slot layout: slot 0 is the centre, slots 1 and 2 sit to the right and slots 4 and 3 to
		/// the left, and the parent of slot i is reset to entry i after every move.
		/// </summary>
		public static readonly Vector3[] DefaultAvatarViewPos = new Vector3[5] {
			new Vector3(0f, 10f, 0),
			new Vector3(200f, 10f, 0),
			new Vector3(360f, 10f, 0),
			new Vector3(-360f, 10f, 0),
			new Vector3(-200f, 10f, 0),
		};
		/// <summary>
		/// The front slot is full size, its neighbours 0.9 and the outer slots 0.8, matching the
		/// positions above index for index.
		/// </summary>
		public static readonly Vector3[] DefaultAvatarViewScale = new Vector3[5] {
			new Vector3(1, 1, 1),
			new Vector3(0.9f, 0.9f, 0.9f),
			new Vector3(0.8f, 0.8f, 0.8f),
			new Vector3(0.8f, 0.8f, 0.8f),
			new Vector3(0.9f, 0.9f, 0.9f),
		};
		/// <summary>
		/// Five slot containers. SetMoveAvatar animates these, not the avatar clones inside them.
		/// </summary>
		public GameObject[] objAvatarViewParent;
		public GameObject objButtonReview;
		public GameObject objButtonNext;
		/// <summary>
		/// Counts tween completions: five parents times two tweens (move and scale) gives the 10
		/// that CallbackMoveAvatar waits for.
		/// </summary>
		private int callbackAvatarMoveCount = 0;
		/// <summary>
		/// Set from the start of a slide until its last tween finishes; while true, paging buttons
		/// and flick reading do nothing.
		/// </summary>
		private bool deckMoveFlag = false;

		public GameObject objTextTopEvolutionPoint;
		public GameObject objEquipment;
		public GameObject objSetList;

		// 画面初期化用
		public void Init(bool showPopup = true) {
			// ボタンの押下制御
			sceneManager.AllButtonActive();
			// These buttons are shown grey here and only become pressable in the enable calls at
			// the end of Init, after the popup closes when one is shown.
			sceneManager.SetButtonGrayOnly(sceneManager.objButtonCustom, true);
			sceneManager.SetButtonGrayOnly(sceneManager.objButtonPartsList, true);
			// The trade button's state follows the progress flag N_Scenario115, both here and
			// where it is enabled below.
			sceneManager.SetButtonGrayOnly(sceneManager.objButtonTrade, GameManager.Instance.GameData.progress[Data.Progress.N_Scenario115]);
			sceneManager.objButtonBack.SetActive(true);
			sceneManager.objButtonSort.SetActive(false);

			// 描画系の処理が出ていたので非表示にする
			sceneManager.SetAvatarViewEnable(false);

			// アバター画面制御
			sceneManager.objAvatarTopArea.SetActive(true);
			sceneManager.objAvatarScreenShotArea.SetActive(false);

			sceneManager.objResyclePoint.SetActive(true);

			sceneManager.objPrizm.SetActive(true);

			// 終了ボタンの表示制御
			sceneManager.objButtonBack.GetComponent<Image>().sprite = sceneManager.spriteReturnImage[0];

			// Flick流れ対策
			sceneManager.objFlickPoint.GetComponent<FlickColliderManager>().ResetFlickPoint(new Vector3(-550, -280, 0));

			// ファッションタブ
			SetButtonStyleTab(sceneManager.styleTabType);

			// 進化ポイントの表示
			SetEvolutionPoint(false);

			// 回収ポイントの設定
			sceneManager.SetRecyclePoint();

			// プリズム個数の表示
			sceneManager.SetPrizmCount();

			// ガシャで全部外れて付けれるものがなくなっていた時の対策
			sceneManager.CheckSetAvatar();

			// アバター表示を生成
			CreateAvatar();
			// SetAvatarView clones the templates, so CreateAvatar must run first.
			SetAvatarView();

			sceneManager.SetPanelPreview();

			// ニューのフラグをオフに
			sceneManager.SetNewFlagOff();

			SetButtonPageEnable(true);

			// Cleared here so that a call to Init during a slide does not leave paging locked.
			deckMoveFlag = false;

			// With a popup, the buttons are enabled only in its close callback; without one, they
			// are enabled at once with the same calls.
			if (showPopup) {
				gameObject.GetComponent<AvatarBasePopup>().ShowPopup(() => {
					// ボタンの押下制御
					sceneManager.SetButtonEnableOnly(sceneManager.objButtonCustom, true);
					sceneManager.SetButtonEnableOnly(sceneManager.objButtonPartsList, true);
					sceneManager.SetButtonEnableOnly(sceneManager.objButtonTrade, GameManager.Instance.GameData.progress[Data.Progress.N_Scenario115]);
					sceneManager.SetButtonEnableOnly(sceneManager.objButtonBack, true);
				});
			}else{
				// ボタンの押下制御
				sceneManager.SetButtonEnableOnly(sceneManager.objButtonCustom, true);
				sceneManager.SetButtonEnableOnly(sceneManager.objButtonPartsList, true);
				sceneManager.SetButtonEnableOnly(sceneManager.objButtonTrade, GameManager.Instance.GameData.progress[Data.Progress.N_Scenario115]);
				sceneManager.SetButtonEnableOnly(sceneManager.objButtonBack, true);
			}
		}

		/// <summary>
		/// Steps to the previous set. It ignores input during a slide and at index 0. deckIndex
		/// changes first because every call after it reads the new value.
		/// </summary>
		public void ButtonDeckReview() {
			if (deckMoveFlag) {
				return;
			}
			if (sceneManager.deckIndex > 0) {
				SoundManager.Instance.Play("se_swipe");
				sceneManager.deckIndex--;
				SetDeckMove();
				sceneManager.objAvatarScene[1].GetComponent<AvatarSceneCustom>().SetDeckMove();
				// デッキのアバター動き
				SetMoveAvatar(AvatarMoveTypeRight);
				SetDeckImage(true);
				SetDeckNum(sceneManager.deckIndex, true);
				SetEvolutionPoint(true);
				sceneManager.SetAvatar();
				sceneManager.ResetUnitSelectPos();
				sceneManager.SetUnitList();
				SetEquipment(true);
				// プレビュー
				sceneManager.SetPanelPreview();
			}
		}

		/// <summary>
		/// Steps to the next set. The bound of 4 keeps the index within the five sets 0 to 4.
		/// </summary>
		public void ButtonDeckNext() {
			if (deckMoveFlag) {
				return;
			}
			if (sceneManager.deckIndex < 4) {
				SoundManager.Instance.Play("se_swipe");
				sceneManager.deckIndex++;
				SetDeckMove();
				sceneManager.objAvatarScene[1].GetComponent<AvatarSceneCustom>().SetDeckMove();
				// デッキのアバター動き
				SetMoveAvatar(AvatarMoveTypeLeft);
				SetDeckImage(true);
				SetDeckNum(sceneManager.deckIndex, true);
				SetEvolutionPoint(true);
				sceneManager.SetAvatar();
				sceneManager.ResetUnitSelectPos();
				sceneManager.SetUnitList();
				SetEquipment(true);
				// プレビュー
				sceneManager.SetPanelPreview();
			}
		}

		public void SetDeckMove() {
			// Tweens the strip to the current set's x over one second with an ease-out curve.
			objTopDeck.transform.DOLocalMove(new Vector3(DeckDefaultX - (DeckWidth * sceneManager.deckIndex), 0f, 0f), 1f).SetEase(Ease.OutExpo);
		}

		/// <summary>
		/// アバター変更ページング
		/// </summary>
		public void SetButtonPageEnable(bool flag) {
			// Only the Button components are switched; whether the arrows are visible is decided
			// by SetDeckNum.
			objButtonReview.GetComponent<Button>().enabled = flag;
			objButtonNext.GetComponent<Button>().enabled = flag;
		}

		public const int AvatarMoveTypeLeft = 0;
		public const int AvatarMoveTypeRight = 1;

		public void ButtonStyleTab(int type) {
			// Click handler: it adds the sound and then does the same work as SetButtonStyleTab.
			SoundManager.Instance.Play("se_ok_03");
			SetButtonStyleTab(type);
		}

		/// <summary>
		/// type 0 is the fashion (style) tab and 1 the accessory tab. Both strips snap to the
		/// current set without tweening. The custom strip has its own geometry: set 1 gives -284 -
		/// 570 = -854. Its y and z are copied from the top strip.
		/// </summary>
		public void SetButtonStyleTab(int type) {
			SetStyleTab(type, true);
			sceneManager.styleTabType = type;
			float x = DeckDefaultX - (DeckWidth * sceneManager.deckIndex);
			objTopDeck.transform.localPosition = new Vector3(x, objTopDeck.transform.localPosition.y, objTopDeck.transform.localPosition.z);
			float x2 = -284f - (570f * sceneManager.deckIndex);
			sceneManager.objAvatarScene[1].GetComponent<AvatarSceneCustom>().objCustomDeck.transform.localPosition = new Vector3(x2, objTopDeck.transform.localPosition.y, objTopDeck.transform.localPosition.z);
			for (int i = 0; i < sceneManager.objAvatarScene[1].GetComponent<AvatarSceneCustom>().objButtonCustomPartsTypeTab.Length; i++) {
				// The custom screen's tab sprite and labels are picked by style tab, e.g. labels
				// come from PartsTabName[styleTabType, i].
				sceneManager.objAvatarScene[1].GetComponent<AvatarSceneCustom>().objButtonCustomPartsTypeTab[i].GetComponent<Image>().sprite = sceneManager.spritePartsTab[sceneManager.styleTabType];
				sceneManager.objAvatarScene[1].GetComponent<AvatarSceneCustom>().objButtonCustomPartsTypeTab[i].GetComponentInChildren<TextMeshProUGUI>().text = Avatar.PartsTabName[sceneManager.styleTabType, i];
			}
			SetDeckImage(true);
			SetDeckNum(sceneManager.deckIndex, true);
			sceneManager.SetUnitList();
			SetEquipment(true);
		}

		/// <summary>
		/// スタイルタブ表示制御
		/// </summary>
		/// <param name="flag">Flag.</param>
		public void SetStyleTab(int type, bool flag) {
			// The selected tab's own button is disabled so choosing it again does nothing, and the
			// other tab stays clickable.
			if (0 == type) {
				objButtonTopStyleTab.GetComponent<Button>().enabled = false;
				objButtonTopAcceTab.GetComponent<Button>().enabled = true;
			} else {
				objButtonTopStyleTab.GetComponent<Button>().enabled = true;
				objButtonTopAcceTab.GetComponent<Button>().enabled = false;
			}

			// All children are hidden first. Then ButtonOn or ButtonOff is shown depending on the
			// type, and the title is always shown, white when its tab is selected and gray
			// otherwise.
			foreach (Transform child in objButtonTopStyleTab.transform) {
				child.gameObject.SetActive(false);
				if ("ButtonOn" == child.name && 0 == type) {
					child.gameObject.SetActive(true);
				} else if ("ButtonOff" == child.name && 1 == type) {
					child.gameObject.SetActive(true);
				} else if ("TextTitle" == child.name) {
					child.gameObject.SetActive(true);
					child.GetComponent<TextMeshProUGUI>().color = (0 == type) ? Color.white : Color.gray;
				}
			}
			foreach (Transform child in objButtonTopAcceTab.transform) {
				child.gameObject.SetActive(false);
				if ("ButtonOn" == child.name && 1 == type) {
					child.gameObject.SetActive(true);
				} else if ("ButtonOff" == child.name && 0 == type) {
					child.gameObject.SetActive(true);
				} else if ("TextTitle" == child.name) {
					child.gameObject.SetActive(true);
					child.GetComponent<TextMeshProUGUI>().color = (1 == type) ? Color.white : Color.gray;
				}
			}

			if (flag) {
				sceneManager.objAvatarScene[1].GetComponent<AvatarSceneCustom>().SetStyleTab(type, false);
			}
		}

		public void ButtonPartsTypeTab(int type) {
			sceneManager.partsTabType = type;
			sceneManager.SetUnitList();
		}

		/// <summary>
		/// For each set i, main icons show the current tab's category and sub icons show the other
		/// tab's. unitBaseId 1-5 are style parts and 6-10 accessories. On tab 0, IconMain_2 reads
		/// OuterMaterialId with base 3, while IconSub_2 reads BodyAcceMaterialId with base 8.
		/// </summary>
		public void SetDeckImage(bool flag) {
			for (int i = 0; i < objUnitTopDecks.Length; i++) {
				foreach (Transform child in objUnitTopDecks[i].transform) {
					int materialId = 0;
					int unitBaseId = 0;
					// Stays -1 for sub icons, so only main icons get their select button wired
					// below.
					int pos = -1;
					if ("IconMain_0" == child.name) {
						if (0 == sceneManager.styleTabType) {
							materialId = sceneManager.avatarParam[i].HeadMaterialId;
							unitBaseId = 1;
						} else {
							materialId = sceneManager.avatarParam[i].HeadAcceMaterialId;
							unitBaseId = 6;
						}

						pos = 0;
					} else if ("IconMain_1" == child.name) {
						if (0 == sceneManager.styleTabType) {
							materialId = sceneManager.avatarParam[i].InnerMaterialId;
							unitBaseId = 2;
						} else {
							materialId = sceneManager.avatarParam[i].FaceAcceMaterialId;
							unitBaseId = 7;
						}

						pos = 1;
					} else if ("IconMain_2" == child.name) {
						if (0 == sceneManager.styleTabType) {
							materialId = sceneManager.avatarParam[i].OuterMaterialId;
							unitBaseId = 3;
						} else {
							materialId = sceneManager.avatarParam[i].BodyAcceMaterialId;
							unitBaseId = 8;
						}

						pos = 2;
					} else if ("IconMain_3" == child.name) {
						if (0 == sceneManager.styleTabType) {
							materialId = sceneManager.avatarParam[i].BottomMaterialId;
							unitBaseId = 4;
						} else {
							materialId = sceneManager.avatarParam[i].HandAcceMaterialId;
							unitBaseId = 9;
						}

						pos = 3;
					} else if ("IconMain_4" == child.name) {
						if (0 == sceneManager.styleTabType) {
							materialId = sceneManager.avatarParam[i].FootMaterialId;
							unitBaseId = 5;
						} else {
							materialId = sceneManager.avatarParam[i].BackAcceMaterialId;
							unitBaseId = 10;
						}

						// The fifth main icon is hidden on the accessory tab, and IconSub_4 is
						// hidden on the style tab further down.
						child.gameObject.SetActive((1 == sceneManager.styleTabType) ? false : true);
						pos = 4;
					} else if ("IconSub_0" == child.name) {
						if (1 == sceneManager.styleTabType) {
							materialId = sceneManager.avatarParam[i].HeadMaterialId;
							unitBaseId = 1;
						} else {
							materialId = sceneManager.avatarParam[i].HeadAcceMaterialId;
							unitBaseId = 6;
						}
					} else if ("IconSub_1" == child.name) {
						if (1 == sceneManager.styleTabType) {
							materialId = sceneManager.avatarParam[i].InnerMaterialId;
							unitBaseId = 2;
						} else {
							materialId = sceneManager.avatarParam[i].FaceAcceMaterialId;
							unitBaseId = 7;
						}
					} else if ("IconSub_2" == child.name) {
						if (1 == sceneManager.styleTabType) {
							materialId = sceneManager.avatarParam[i].OuterMaterialId;
							unitBaseId = 3;
						} else {
							materialId = sceneManager.avatarParam[i].BodyAcceMaterialId;
							unitBaseId = 8;
						}
					} else if ("IconSub_3" == child.name) {
						if (1 == sceneManager.styleTabType) {
							materialId = sceneManager.avatarParam[i].BottomMaterialId;
							unitBaseId = 4;
						} else {
							materialId = sceneManager.avatarParam[i].HandAcceMaterialId;
							unitBaseId = 9;
						}
					} else if ("IconSub_4" == child.name) {
						if (1 == sceneManager.styleTabType) {
							materialId = sceneManager.avatarParam[i].FootMaterialId;
							unitBaseId = 5;
						} else {
							materialId = sceneManager.avatarParam[i].BackAcceMaterialId;
							unitBaseId = 10;
						}
						child.gameObject.SetActive((0 == sceneManager.styleTabType) ? false : true);
					}

					// ユニットグレーパターンの作成
					if (0 > materialId || -1 != child.name.IndexOf("IconSub")) {
						child.FindChild("UnitIcon").GetComponent<Image>().color = Color.gray;
					} else {
						child.FindChild("UnitIcon").GetComponent<Image>().color = Color.white;
					}

					if (materialId < 0) {
						// A negative id is replaced by what GetSetPartsListId returns for this set
						// and base type.
						materialId = sceneManager.GetSetPartsListId(i, unitBaseId);
					}

					var param = sceneManager.GetUnitListParam(materialId);
					// noIconTop is applied first and is replaced only when a list entry is found
					// for the id.
					child.FindChild("UnitIcon").GetComponent<Image>().sprite = sceneManager.noIconTop;
					if (null != param) {
						child.FindChild("UnitIcon").GetComponent<Image>().sprite = GameManager.Instance.AvatarPartsIconImageMaster.GetImage(param.ItemID);
					}


					if (-1 != pos) {
						child.GetComponent<AvatarTopDeckSelectButton>().SetDeckButton(sceneManager, i, pos);
					}
				}
			}
			// On true, the custom screen redraws its strip, with false passed to it.
			if (flag) {
				sceneManager.objAvatarScene[1].GetComponent<AvatarSceneCustom>().SetDeckImage(false);
			}
		}

		public void SetDeckNum(int index, bool flag) {
			// The counter is one-based: index 0 shows "セット 1/5" and hides the back arrow, and
			// index 4 hides the next arrow.
			objTopDeckNum.GetComponentInChildren<TextMeshProUGUI>().text = "セット " + (index + 1) + "/5";
			objButtonReview.SetActive((0 < index) ? true : false);
			objButtonNext.SetActive((4 > index) ? true : false);
			if (flag) {
				sceneManager.objAvatarScene[1].GetComponent<AvatarSceneCustom>().SetDeckNum(index, false);
			}
		}

		public void SetEvolutionPoint(bool flag) {
			objTextTopEvolutionPoint.GetComponent<TextMeshProUGUI>().text = sceneManager.GetEvolutionPoint();
			if (flag) {
				sceneManager.objAvatarScene[1].GetComponent<AvatarSceneCustom>().SetEvolutionPoint(false);
			}
		}

		
		public void SetEquipment(bool flag) {
			bool equipFlag = false;
			// The equipment marker shows only when the set on screen is the equipped set.
			if (sceneManager.deckIndex == sceneManager.equipDeckIndex) {
				equipFlag = true;
			}
			if (equipFlag) {
				objEquipment.SetActive(true);
			} else {
				objEquipment.SetActive(false);
			}
			if (flag) {
				sceneManager.objAvatarScene[1].GetComponent<AvatarSceneCustom>().SetEquipment(false);
			}
		}

		/// <summary>
		/// Each set-list row picks its slot pos and base id from its name. Rows with other names
		/// keep pos 0 and base 0. The part name shows "None" unless a list entry with ListID &gt; 0
		/// exists and the parts master has its item.
		/// </summary>
		public void SetEquipmentList() {
			foreach (Transform parent in objSetList.transform) {
				int pos = 0;
				int unitBaseId = 0;
				if ("SetListHead" == parent.name) {
					pos = 0;
					unitBaseId = (0 != sceneManager.styleTabType) ? 6 : 1;
				} else if ("SetListInner" == parent.name) {
					pos = 1;
					unitBaseId = (0 != sceneManager.styleTabType) ? 7 : 2;
				} else if ("SetListOuter" == parent.name) {
					pos = 2;
					unitBaseId = (0 != sceneManager.styleTabType) ? 8 : 3;
				} else if ("SetListBottom" == parent.name) {
					pos = 3;
					unitBaseId = (0 != sceneManager.styleTabType) ? 9 : 4;
				} else if ("SetListShoes" == parent.name) {
					pos = 4;
					unitBaseId = (0 != sceneManager.styleTabType) ? 10 : 5;
				}
				foreach (Transform child in parent) {
					if ("PartsStyle" == child.name) {
						if (0 == sceneManager.styleTabType) {
							child.gameObject.SetActive(true);
						} else {
							child.gameObject.SetActive(false);
						}
					} else if ("PartsAcce" == child.name) {
						if (1 == sceneManager.styleTabType) {
							child.gameObject.SetActive(true);
						} else {
							child.gameObject.SetActive(false);
						}
					} else if ("TextPartsName" == child.name) {
						var param = sceneManager.GetUnitListParamPartsTypeId(sceneManager.deckIndex, pos, unitBaseId);
						string name = "None";
						if (null != param && 0 < param.ListID) {
							if (null != GameManager.Instance.AvatarPartsMaster.GetAvatarParts(param.ItemID)) {
								name = GameManager.Instance.AvatarPartsMaster.GetAvatarParts(param.ItemID).Name;
							}
						}
						child.gameObject.GetComponent<TextMeshProUGUI>().text = name;
					}
				}
			}
		}

		/// <summary>
		/// Rebuilds the templates for all five sets, destroying the earlier ones. Body traits are
		/// copied directly, while each part id is passed through GetUnitBaseId. The templates stay
		/// hidden at the origin under objCanvas.
		/// </summary>
		public void CreateAvatar() {
			// 作成し直し
			for (int i = 0; i < objAvatarViewTemp.Length; i++) {
				// 表示
				if (null != objAvatarViewTemp[i]) {
					Destroy(objAvatarViewTemp[i]);
				}
				AvatarParamInfo info = new AvatarParamInfo();
				info.GenderId = sceneManager.avatarParam[i].GenderId;
				info.HeadBaseType = sceneManager.avatarParam[i].HeadBaseType;
				info.HairBaseType = sceneManager.avatarParam[i].HairBaseType;
				info.EyeBaseType = sceneManager.avatarParam[i].EyeBaseType;
				info.PupilBaseType = sceneManager.avatarParam[i].PupilBaseType;
				info.PupilColorType = sceneManager.avatarParam[i].PupilColorType;
				info.BodyColorType = sceneManager.avatarParam[i].BodyColorType;
				info.HairColorType = sceneManager.avatarParam[i].HairColorType;

				info.HeadMaterialId = sceneManager.GetUnitBaseId(sceneManager.avatarParam[i].HeadMaterialId);
				info.InnerMaterialId = sceneManager.GetUnitBaseId(sceneManager.avatarParam[i].InnerMaterialId);
				info.OuterMaterialId = sceneManager.GetUnitBaseId(sceneManager.avatarParam[i].OuterMaterialId);
				info.BottomMaterialId = sceneManager.GetUnitBaseId(sceneManager.avatarParam[i].BottomMaterialId);
				info.FootMaterialId = sceneManager.GetUnitBaseId(sceneManager.avatarParam[i].FootMaterialId);
				info.HeadAcceMaterialId = sceneManager.GetUnitBaseId(sceneManager.avatarParam[i].HeadAcceMaterialId);
				info.FaceAcceMaterialId = sceneManager.GetUnitBaseId(sceneManager.avatarParam[i].FaceAcceMaterialId);
				info.BodyAcceMaterialId = sceneManager.GetUnitBaseId(sceneManager.avatarParam[i].BodyAcceMaterialId);
				info.HandAcceMaterialId = sceneManager.GetUnitBaseId(sceneManager.avatarParam[i].HandAcceMaterialId);
				info.BackAcceMaterialId = sceneManager.GetUnitBaseId(sceneManager.avatarParam[i].BackAcceMaterialId);
				objAvatarViewTemp[i] = GameManager.Instance.GetComponent<AvatarManager>().CreateAvatar(sceneManager.objCanvas, info, false);
				objAvatarViewTemp[i].SetActive(false);
				objAvatarViewTemp[i].transform.localPosition = Vector3.zero;
			}
		}

		/// <summary>
		/// Slot i gets a clone of set (deckIndex + i) mod 5. With deckIndex 3, slots 0..4 show sets
		/// 3, 4, 0, 1, 2, so the right-hand slots hold the following sets and slots 4 and 3 the
		/// previous ones.
		/// </summary>
		public void SetAvatarView() {
			int index = sceneManager.deckIndex;
			for (int i = 0; i < objAvatarView.Length; i++) {
				if (null != objAvatarView[i]) {
					Destroy(objAvatarView[i]);
				}
				// 通常の着せ替え表示
				objAvatarView[i] = GameObject.Instantiate(objAvatarViewTemp[index]);
				objAvatarView[i].transform.SetParent(objAvatarViewParent[i].transform);
				objAvatarView[i].SetActive(true);
				objAvatarView[i].transform.localPosition = Vector3.zero;
				objAvatarView[i].transform.localScale = new Vector3(1, 1, 1);
				// Copies the template's pupil colour onto the clone.
				objAvatarView[i].GetComponent<AvatarController>().SetPupilColor(objAvatarViewTemp[index].GetComponent<AvatarController>().GetPupilColor());
				// The neighbour slots are tinted 178 gray and the outer slots 128, so slots
				// farther from the centre look darker.
				if (1 == i || 4 == i) {
					objAvatarView[i].GetComponent<AvatarController>().SetAvatarColorPupil(objAvatarView[i], new Color32(178, 178, 178, 255));
				}
				if (2 == i || 3 == i) {
					objAvatarView[i].GetComponent<AvatarController>().SetAvatarColorPupil(objAvatarView[i], new Color32(128, 128, 128, 255));
				}

				index++;
				if (index >= objAvatarView.Length) {
					index = 0;
				}

				objAvatarViewParent[i].transform.localPosition = DefaultAvatarViewPos[i];
				objAvatarViewParent[i].transform.localScale = DefaultAvatarViewScale[i];
			}

			// Hides slots whose set only appears by wrapping around. At index 0, slots 3 and 4
			// would show sets 3 and 4, so both are hidden. Index 2 keeps all five.
			if (0 == sceneManager.deckIndex) {
				objAvatarView[3].SetActive(false);
				objAvatarView[4].SetActive(false);
			} else if (1 == sceneManager.deckIndex) {
				objAvatarView[3].SetActive(false);
			} else if (3 == sceneManager.deckIndex) {
				objAvatarView[2].SetActive(false);
			} else if (4 == sceneManager.deckIndex) {
				objAvatarView[1].SetActive(false);
				objAvatarView[2].SetActive(false);
			}
		}

		/// <summary>
		/// Left (next set) sends parent i to slot (i+4) mod 5, so slot 1 moves to the centre. Right
		/// sends parent i to slot (i+1) mod 5. Each move takes 0.3 s.
		/// </summary>
		public void SetMoveAvatar(int type) {
			SetButtonPageEnable(false);
			deckMoveFlag = true;
			callbackAvatarMoveCount = 0;
			int viewIndex = (AvatarMoveTypeLeft == type) ? 4 : 1;
			for (int i = 0; i < objAvatarViewParent.Length; i++) {
				// 不要な残像は先に片付ける
				if (AvatarMoveTypeLeft == type) {
					// On a left slide, parent 3 would jump from x -360 to 360 across the back, so
					// it is hidden before the tween; on a right slide, parent 2 is hidden for the
					// same reason.
					if (3 == i) {
						objAvatarViewParent[i].SetActive(false);
					}
				} else {
					if (2 == i) {
						objAvatarViewParent[i].SetActive(false);
					}
				}
				// Move and scale each report completion, giving two callbacks per parent.
				objAvatarViewParent[i].transform.DOLocalMove(DefaultAvatarViewPos[viewIndex], 0.3f).SetEase(Ease.Linear).OnComplete(() => CallbackMoveAvatar());
				objAvatarViewParent[i].transform.DOScale(DefaultAvatarViewScale[viewIndex], 0.3f).SetEase(Ease.Linear).OnComplete(() => CallbackMoveAvatar());
				viewIndex++;
				if (viewIndex >= objAvatarViewParent.Length) {
					viewIndex = 0;
				}
			}
		}

		/// <summary>
		/// After the tenth completion, the parents snap back to their default slots and are shown
		/// again. The view is then rebuilt for the already-updated deckIndex, so the snap lands on
		/// the same picture the slide ended on. Finally the centre avatar greets and paging is
		/// re-enabled.
		/// </summary>
		public void CallbackMoveAvatar() {
			callbackAvatarMoveCount++;
			if (callbackAvatarMoveCount >= 10) {
				for (int i = 0; i < objAvatarViewParent.Length; i++) {
					objAvatarViewParent[i].SetActive(true);
					objAvatarViewParent[i].transform.localPosition = DefaultAvatarViewPos[i];
					objAvatarViewParent[i].transform.localScale = DefaultAvatarViewScale[i];
					deckMoveFlag = false;
				}

				SetAvatarView();
				objAvatarView[0].GetComponent<Animator>().SetTrigger("Greeting");
				SetButtonPageEnable(true);
			}
		}

		void Start() {
		}

		void Update() {
			// Flick input is polled every frame.
			FlickCollision();
		}

		/// <summary>
		/// Skipped during a slide or while the tutorial runs. A press records the start point and
		/// moves objFlickPoint to its world position. A release records the end point. Mouse is
		/// checked before touch, so touch is read only when no mouse press or release is seen that
		/// frame.
		/// </summary>
		private void FlickCollision() {
			if (deckMoveFlag) {
				return;
			}
			if (sceneManager.classTutorialProcess.GetIsTutorialProcess()) {
				return;
			}
			bool flickCheck = false;
			if(Input.GetMouseButtonDown(0)){
				sceneManager.flickStartPos = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
				Vector2 touchPos = (Vector2)Camera.main.ScreenToWorldPoint(Input.mousePosition);
				sceneManager.objFlickPoint.transform.position = new Vector3(touchPos.x, touchPos.y, gameObject.transform.position.z);
			} else if (Input.touchCount > 0)	{
				Touch touch = Input.GetTouch (0);
				if (TouchPhase.Began == touch.phase)	{
					sceneManager.flickStartPos = new Vector2(Input.GetTouch(0).position.x, Input.GetTouch(0).position.y);
					Vector2 touchPos = (Vector2)Camera.main.ScreenToWorldPoint(touch.position);
					sceneManager.objFlickPoint.transform.position = new Vector3(touchPos.x, touchPos.y, gameObject.transform.position.z);
				}
			}
			if (Input.GetMouseButtonUp(0)){
				flickCheck = true;
				sceneManager.flickEndPos = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
			}else if (Input.touchCount > 0)	{
				Touch touch = Input.GetTouch (0);
				if (TouchPhase.Ended == touch.phase)	{
					flickCheck = true;
					sceneManager.flickEndPos = new Vector2(Input.GetTouch(0).position.x, Input.GetTouch(0).position.y);
				}
			}
			if (flickCheck) {
				float tx = sceneManager.flickEndPos.x - sceneManager.flickStartPos.x;
				float ty = sceneManager.flickEndPos.y - sceneManager.flickStartPos.y;
				// Paging needs CheckFlickPoint(0) to be true and more than 100 px of horizontal
				// travel. A press at x 800 released at 650 gives tx = -150, which means
				// ButtonDeckNext.
				if (sceneManager.objFlickPoint.GetComponent<FlickColliderManager>().CheckFlickPoint(0)) {
					if (tx < -100f) {
						ButtonDeckNext();
					} else if (tx > 100f) {
						ButtonDeckReview();
					}
				}
				// Flick流れ対策
				sceneManager.objFlickPoint.GetComponent<FlickColliderManager>().ResetFlickPoint(new Vector3(-550, -280, 0));
				sceneManager.flickStartPos = Vector2.zero;
				sceneManager.flickEndPos = Vector2.zero;
			}
		}
	}
}
