/*
 * Drives the team-editing screen: eight teams of six slots each, shown as a horizontally sliding
 * strip of deck panels above a scrolling grid of owned units. Slot assignments live in each unit's
 * DeckNums array inside the sceneManager's shared unit list, with one entry per team holding a
 * slot index 0-5 or -1. Tapping a list unit and a slot in either order, swapping two slots,
 * auto-building or clearing a team all edit that array and then redraw the deck panels, the list
 * and the leader-skill header. Any edit sets deckUpdateFlag, which blocks switching teams until
 * the edits are discarded (DeckRemove reloads the team from the saved GameData deck) or saved.
 * Saving needs all six slots filled, sends the team to the server and, on success, copies it into
 * GameData and makes it the equipped team.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Circle.Common;
using Circle.Common.SCWeb;
using Circle.Data;
using Circle.MainGame;

namespace Circle
{
    /// <summary>
    /// Screen component for the custom (team) tab; it reads and writes shared state on
    /// sceneManager, chiefly deckIndex, deckEquipmentIndex and listUnitListParam, so other tabs see
    /// its edits.
    /// </summary>
    public class UnitSceneCustom : MonoBehaviour
    {
        /// <summary>
        /// X position of the deck strip when team 0 is shown; each later team shifts the strip left
        /// by DeckWidth, so team n sits at DeckDefaultX - DeckWidth * n.
        /// </summary>
        public const float DeckDefaultX = -340f;
        /// <summary>
        /// Width of one team panel in the strip. Example: deckIndex 3 gives x = -340 - 674 * 3 =
        /// -2362.
        /// </summary>
        public const float DeckWidth = 674f;

        /// <summary>
        /// Owner of the shared unit list, the current team index and the tab buttons; nearly every
        /// method here reads or changes its state.
        /// </summary>
        public Unit sceneManager;
        public GameObject objDeck;
        public GameObject objUnitListParent;
        /// <summary>
        /// One panel per team, indexed by deckIndex. Each panel's children named UnitIcon_1 to
        /// UnitIcon_6 are slots 0 to 5; other children such as LeaderPanel are skipped by name.
        /// </summary>
        public GameObject[] objUnitDecks;
        public GameObject objDragIcon;
        public GameObject objCanvas;
        public GameObject objUnitListScroll;
        public GameObject objDeckNum;
        public GameObject objDeckHp;
        public GameObject objDeckAtk;
        public GameObject objAutoDeckSetView;
        public GameObject[] objButtonAutoDeckAttribute;
        public GameObject[] objButtonAutoDeckSort;
        /// <summary>
        /// True while the current team has edits that are not saved. It enables the save button and
        /// makes team switching open the discard popup instead of moving.
        /// </summary>
        public bool deckUpdateFlag;
        public GameObject objDeckEquipment;
        /// <summary>
        /// While true, FlickCollision ignores input, so swipes cannot switch teams during a drag;
        /// this class only reads it.
        /// </summary>
        public bool dragFlag;
        public GameObject objDeckArea;
        public GameObject objTextUnitNum;
        public GameObject objButtonSave;
        public GameObject objButtonReview;
        public GameObject objButtonNext;
        public GameObject objLeaderSkill;
        public GameObject objTextLeaderSkillName;
        public GameObject objTextLeaderSkillInfo;
        public GameObject objUnitChangeBg;

        [SerializeField]
        private RectTransform prefabUnitList;

        /// <summary>
        /// Row objects of the unit grid built by SetUnitList, six buttons per row; DeleteUnitList
        /// destroys them before each rebuild.
        /// </summary>
        private RectTransform[] rectUnitLists;
        /// <summary>
        /// List button picked and waiting for a slot tap; null when nothing is pending. Together
        /// with objUnitDeckSelect it forms the two-tap assignment state.
        /// </summary>
        private GameObject objUnitListSelect;
        /// <summary>
        /// Deck slot picked and waiting for a second tap (a list unit or another slot); null when
        /// nothing is pending.
        /// </summary>
        private GameObject objUnitDeckSelect;
        /// <summary>
        /// Position saved when a button is raised on selection, so ResetUnitSelectPos can put it
        /// back exactly.
        /// </summary>
        private Vector3 unitListSelectDefaultPositon;
        private Vector3 unitDeckSelectDefaultPositon;
        /// <summary>
        /// Auto-team ordering: 0 by attack, 1 by HP, 2 by attack plus HP, all descending. Any other
        /// value leaves units in list order.
        /// </summary>
        private int autoDeckSetSortType;
        /// <summary>
        /// Team the user asked to move to while edits were pending; only compared with deckIndex to
        /// pick the direction after the discard popup is confirmed.
        /// </summary>
        private int deckNextIndex;
        /// <summary>
        /// Screen position where the current press began; Vector2.zero means no press is being
        /// tracked.
        /// </summary>
        private Vector2 flickStartPos;
        private Vector2 flickEndPos;
        /// <summary>
        /// ListID of the pending list selection, compared on the next list tap so that tapping the
        /// same unit twice cancels.
        /// </summary>
        private int unitListSelectListId;
        /// <summary>
        /// Slot index of the pending deck selection, compared with the second slot tapped; equal
        /// means the same slot was tapped again.
        /// </summary>
        private int unitDeckSelectNum;
        /// <summary>
        /// Five attribute toggles for auto-build, indexed by the value GetElement returns and
        /// matched to objButtonAutoDeckAttribute by position. True means units of that attribute
        /// are placed first; all start true and the choice persists between openings of the popup.
        /// </summary>
        private bool[] buttonAutoSelectAttributeFlag = new bool[] { true, true, true, true, true }; //無属性は反映しない

        private void Start()
        {
        }

        /// <summary>
        /// Unity calls this each frame, so swipe detection runs continuously while the screen is
        /// active.
        /// </summary>
        private void Update()
        {
            //フリック処理判定
            FlickCollision();
        }

        #region カスタム画面初期化

        /// <summary>
        /// カスタム画面の初期化処理
        /// showPopup = カスタム画面を表示する時にPopupを表示するか
        /// </summary>
        public void Init(bool showPopup = true)
        {
            // Resets tab buttons, marking the custom tab as the current one in gray, and shows the
            // menu.
            sceneManager.AllButtonActive();
            sceneManager.SetButtonGrayOnly(sceneManager.objButtonUnitList, false);
            sceneManager.SetButtonGrayOnly(sceneManager.objButtonItemList, false);
            sceneManager.SetButtonGrayOnly(sceneManager.objButtonCustom, true);
            sceneManager.SetButtonGrayOnly(sceneManager.objButtonPowerUp, false);
            sceneManager.SetButtonGrayOnly(sceneManager.objButtonEvolution, false);
            sceneManager.objPowerUpPoint.SetActive(false);
            sceneManager.objMenu.SetActive(true);
            // Back button switches to the second sprite of spriteReturnImage while this screen is
            // up.
            sceneManager.objButtonBack.GetComponent<Image>().sprite = sceneManager.spriteReturnImage[1];
            // Parks the flick marker at a fixed point; FlickCollision moves it under the finger on
            // each press and returns it here afterwards.
            sceneManager.objFlickPoint.GetComponent<FlickColliderManager>().ResetFlickPoint(new Vector3(-550, -280, 0));
            // Order matters: deck panels are filled first, then the list (which also refreshes the
            // team totals), then the strip is snapped without animation to the current team and
            // the equipment view matches it.
            SetDeckParam();
            SetUnitList();
            SetDeckPos();
            SetEquipment();
            // Save starts enabled when the shown team is not the equipped one, so it can be saved
            // to become equipped, or when unsaved edits exist.
            sceneManager.SetButtonEnable(objButtonSave, true, (sceneManager.deckEquipmentIndex != sceneManager.deckIndex || deckUpdateFlag) ? true : false);
            SetLeaderSkillInfo();
            sceneManager.SetNewFlagObject();
            sceneManager.objUnitTopBG.SetActive(false);
            sceneManager.SetUnitTopEffect(false);
            SetUnitChangeBg(false);

            // With the popup, tab buttons are only made clickable in the callback after it has
            // shown, so no tab can be tapped mid-animation; without it they are enabled at once.
            if (showPopup)
            {//カスタム画面を表示する時はPopUp有り
                // The popup component on this object is expected to activate it; the else branch
                // activates it directly instead.
                base.gameObject.GetComponent<UnitBasePopup>().ShowPopup(
                    () =>
                    {
                        sceneManager.SetButtonEnableOnly(sceneManager.objButtonUnitList, true);
                        sceneManager.SetButtonEnableOnly(sceneManager.objButtonItemList, true);
                        sceneManager.SetButtonEnableOnly(sceneManager.objButtonCustom, false);
                        sceneManager.SetButtonEnableOnly(sceneManager.objButtonPowerUp, true);
                        // The evolution tab stays disabled until the scenario progress flag
                        // N_Scenario115 is set.
                        sceneManager.SetButtonEnableOnly(sceneManager.objButtonEvolution, (GameManager.Instance.GameData.progress[Progress.N_Scenario115]) ? true : false);
                        sceneManager.SetButtonEnableOnly(sceneManager.objButtonBack, true);
                        //カスタムパネル表示のタイミングでユニットタブ＝＞カスタムボタン第３チュートリアル
                        sceneManager.classTutorialProcess.GotoNextProcess(TutorialProcessType.UnitTapCustomButton);
                    }
                );
            }
            else
            {//カスタム画面を表示する時はPopUp無し
                sceneManager.SetButtonEnableOnly(sceneManager.objButtonUnitList, true);
                sceneManager.SetButtonEnableOnly(sceneManager.objButtonItemList, true);
                sceneManager.SetButtonEnableOnly(sceneManager.objButtonCustom, false);
                sceneManager.SetButtonEnableOnly(sceneManager.objButtonPowerUp, true);
                sceneManager.SetButtonEnableOnly(sceneManager.objButtonEvolution, (GameManager.Instance.GameData.progress[Progress.N_Scenario115]) ? true : false);
                sceneManager.SetButtonEnableOnly(sceneManager.objButtonBack, true);
                // Activated after the buttons are set, since ShowPopup does not run on this path.
                base.gameObject.SetActive(true);
                //カスタムパネル表示のタイミングでユニットタブ＝＞カスタムボタン第３チュートリアル
                sceneManager.classTutorialProcess.GotoNextProcess(TutorialProcessType.UnitTapCustomButton);
            }
        }

        #endregion カスタム画面初期化

        #region ユニットリスト操作

        /// <summary>
        /// チームレビューボタン
        /// </summary>
        public void ButtonDeckReview()
        {
            // With unsaved edits, moving is refused: the discard popup opens, the wanted direction
            // is stored, and the strip slides back to the unchanged current team.
            if (deckUpdateFlag)
            {
                sceneManager.OpenDeckUpdateErrorView(CallbackDeckUpdateErrorPopup);
                // Only the sign relative to deckIndex matters; CallbackDeckUpdateErrorPopup reads
                // it after DeckRemove clears the flag and then calls this method again.
                deckNextIndex = sceneManager.deckIndex - 1;
                SetDeckMove();
                return;
            }

            SoundManager.Instance.Play("se_swipe");

            // Wraps from team 0 to team 7. The on-screen previous button is hidden at team 0, but
            // a swipe still reaches this path.
            sceneManager.deckIndex--;
            if (sceneManager.deckIndex < 0)
            {
                sceneManager.deckIndex = 7;
            }

            // Animates the strip, drops any pending selection, then rebuilds the list so the gray
            // state and equipment marks reflect the new team's DeckNums.
            SetDeckMove();
            ResetUnitSelectPos();
            SetUnitList();
            SetEquipment();
            // Same enable rule as Init: enabled when this team is not the equipped one or there
            // are edits.
            sceneManager.SetButtonEnable(objButtonSave, true, (sceneManager.deckEquipmentIndex != sceneManager.deckIndex || deckUpdateFlag) ? true : false);
            SetLeaderSkillInfo();
            SetUnitChangeBg(false);
        }

        /// <summary>
        /// チームNEXTボタン
        /// </summary>
        public void ButtonDeckNext()
        {
            // Mirror of ButtonDeckReview's guard; deckNextIndex may become 8 at team 7, which
            // still reads as a forward move.
            if (deckUpdateFlag)
            {
                sceneManager.OpenDeckUpdateErrorView(CallbackDeckUpdateErrorPopup);
                deckNextIndex = sceneManager.deckIndex + 1;
                SetDeckMove();
                return;
            }

            SoundManager.Instance.Play("se_swipe");

            sceneManager.deckIndex++;

            // Wraps from team 7 back to team 0; the next button is hidden at team 7, so only a
            // swipe gets here.
            if (sceneManager.deckIndex > 7)
            {
                sceneManager.deckIndex = 0;
            }

            SetDeckMove();
            ResetUnitSelectPos();
            SetUnitList();
            SetEquipment();
            sceneManager.SetButtonEnable(objButtonSave, true, (sceneManager.deckEquipmentIndex != sceneManager.deckIndex || deckUpdateFlag) ? true : false);
            SetLeaderSkillInfo();
            SetUnitChangeBg(false);
        }

        /// <summary>
        /// デックボタンを押した際のデックの移動処理
        /// </summary>
        public void SetDeckMove()
        {
            // Tweens the strip over one second with an ease-out curve to x = DeckDefaultX -
            // DeckWidth * deckIndex; y and z are set to 0, unlike SetDeckPos which keeps them.
            objDeck.transform.DOLocalMove(new Vector3(DeckDefaultX - (DeckWidth * sceneManager.deckIndex), 0, 0), 1f).SetEase(Ease.OutExpo);
        }

        /// <summary>
        /// ユニットリストのセット
        /// </summary>
        public void SetUnitList()
        {
            // SetSortAction runs first so the rows are filled in the currently chosen order, then
            // old rows are destroyed before new ones are made.
            sceneManager.SetSortAction();
            DeleteUnitList();
            // Count shown in the header and used for the row count; the fill loop still checks
            // listUnitListParam.Count, so extra buttons are hidden if the two differ.
            int length = sceneManager.SelectUnitLength();
            objTextUnitNum.GetComponent<TextMeshProUGUI>().text = length.ToString();
            // Refreshed here so every list rebuild also updates team totals, arrows and slot
            // icons.
            SetDeckStatus();
            
            // Rows of six, rounded up. Example: 13 units give 13 / 6 = 2 full rows plus 1 for the
            // remainder, so 3 rows; 12 units give exactly 2.
            int backLine = length / 6;
            int plus = (length % 6 == 0) ? 0 : 1;
            int total = backLine + plus;
            // No rows are built for an empty list; DeleteUnitList has already emptied the grid, so
            // it shows nothing.
            if (length <= 0)
            {
                return;
            }
            // Scroll content is repositioned for the new row count before rows are added, passing
            // the custom screen's default y and a per-row value of 106.
            objUnitListScroll.GetComponent<UnitListScrollRect>().content.localPosition = sceneManager.ScrollPositionCorrection(objUnitListScroll.GetComponent<UnitListScrollRect>().content.localPosition, sceneManager.customDefaultY, 106f, total, objUnitListScroll.GetComponent<RectTransform>().rect);
            // Array size must equal the number of rows instantiated below, since DeleteUnitList
            // walks the same array.
            rectUnitLists = new RectTransform[total];

            // Running index into listUnitListParam, shared across all rows; CheckSelectUnit may
            // advance it before each button is filled.
            int checkLongTap = 0;
            for (var i = 0; i < rectUnitLists.Length; i++)
            {
                rectUnitLists[i] = Instantiate(prefabUnitList);
                rectUnitLists[i].SetParent(objUnitListParent.transform, false);

                // Each row's children are its unit buttons in order; a child named Panel is not a
                // button and is skipped without using an index.
                foreach (Transform child in rectUnitLists[i].transform)
                {
                    if (child.name == "Panel")
                    {
                    }
                    else
                    {
                        checkLongTap = sceneManager.CheckSelectUnit(checkLongTap);
                        // Buttons past the end of the list are hidden, which is how the last row
                        // shows fewer than six units.
                        if (checkLongTap < sceneManager.listUnitListParam.Count)
                        {
                            //ユニットボタンの見た目を設定
                            child.GetComponent<UnitListSelectButton>().SetSelectButton(sceneManager, this, sceneManager.listUnitListParam[checkLongTap].ListID);
                            foreach (Transform childChild in child)
                            {
                                if (childChild.name == "UnitIcon")
                                {
                                    childChild.GetComponent<Image>().sprite = GameManager.Instance.UnitIconImageMaster.GetImage(sceneManager.listUnitListParam[checkLongTap].ImageID);
                                    // Units already in the current team are drawn gray;
                                    // UnitListSelect refuses to pick them.
                                    childChild.GetComponent<Image>().color = (sceneManager.listUnitListParam[checkLongTap].DeckNums[sceneManager.deckIndex] == -1) ? Color.white : Color.gray;
                                }
                                else if (childChild.name == "TextLv")
                                {
                                    // Label shows whichever value the current sort type selects,
                                    // not always the level.
                                    childChild.GetComponent<TextMeshProUGUI>().text = sceneManager.GetSortTypeParam(sceneManager.listUnitListParam[checkLongTap]);
                                }
                                else if (childChild.name == "New")
                                {
                                    if (sceneManager.listUnitListParam[checkLongTap].NewFlag == 1)
                                    {
                                        childChild.gameObject.SetActive(true);
                                    }
                                    else
                                    {
                                        childChild.gameObject.SetActive(false);
                                    }
                                }
                                else if (childChild.name == "LockIcon")
                                {
                                    if (sceneManager.listUnitListParam[checkLongTap].Favorite == 1)
                                    {
                                        childChild.gameObject.SetActive(true);
                                    }
                                    else
                                    {
                                        childChild.gameObject.SetActive(false);
                                    }
                                }
                                else if (childChild.name == "EquipmentIcon")
                                {
                                    // Equipment mark is shown when the unit holds a slot in the
                                    // current team.
                                    if (sceneManager.listUnitListParam[checkLongTap].DeckNums[sceneManager.deckIndex] != -1)
                                    {
                                        childChild.gameObject.SetActive(true);
                                    }
                                    else
                                    {
                                        childChild.gameObject.SetActive(false);
                                    }
                                }
                                else if (childChild.name == "Tokkou")
                                {
                                    // Bonus mark follows the unit master's bonus check for this
                                    // unit.
                                    childChild.gameObject.SetActive(GameManager.Instance.UnitMaster.IsBonusUnit(sceneManager.listUnitListParam[checkLongTap].ListID));
                                }
                            }

                            // During the tutorial the first list button and its unit ID are handed
                            // to sceneManager, presumably for the tutorial to point at.
                            if (base.gameObject.transform.root.gameObject.GetComponent<Unit>().classTutorialProcess.GetIsTutorialProcess())
                            {//チュートリアル中処理
                                if (checkLongTap == 0)
                                {
                                    sceneManager.objTutorialProcessListIcon = child.gameObject;
                                    sceneManager.tutorialProcessListId = sceneManager.listUnitListParam[checkLongTap].ListID;
                                }
                            }

                            //リストを進める
                            checkLongTap++;
                        }
                        else
                        {
                            //空ボタンは隠す
                            child.gameObject.SetActive(false);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// ユニットリストの削除
        /// </summary>
        public void DeleteUnitList()
        {
            // Null check covers the first call and calls right after an earlier delete, since the
            // array is set to null once emptied.
            if(rectUnitLists != null)
            {
                for (int i = 0; i < rectUnitLists.Length; i++)
                {
                    if (rectUnitLists[i] != null)
                    {
                        Destroy(rectUnitLists[i].gameObject);
                    }
                }

                // Cleared so a second call does nothing and SetUnitList starts from an empty grid.
                rectUnitLists = null;
            }
        }

        #endregion ユニットリスト操作

        #region デック周りの操作

        #region デック生成処理

        /// <summary>
        /// デックのデータのセット
        /// </summary>
        public void SetDeckParam()
        {
            // Fills the slot icons of all eight team panels, not only the current one, so the
            // whole strip is correct before it slides.
            for (var i = 0; i < objUnitDecks.Length; i++)
            {
                // Slot number comes from the child's name: UnitIcon_1 maps to 0 through UnitIcon_6
                // to 5; every other child keeps -1 and is skipped.
                foreach (Transform child in objUnitDecks[i].transform)
                {
                    int deckNum = -1;

                    if (child.name == "UnitIcon_1")
                    {
                        deckNum = 0;
                    }
                    else if (child.name == "UnitIcon_2")
                    {
                        deckNum = 1;
                    }
                    else if (child.name == "UnitIcon_3")
                    {
                        deckNum = 2;
                    }
                    else if (child.name == "UnitIcon_4")
                    {
                        deckNum = 3;
                    }
                    else if (child.name == "UnitIcon_5")
                    {
                        deckNum = 4;
                    }
                    else if (child.name == "UnitIcon_6")
                    {
                        deckNum = 5;
                    }

                    if (deckNum == -1)
                    {
                        continue;
                    }

                    // Looks up the unit whose DeckNums for team i equals this slot; null means the
                    // slot is empty.
                    UnitListParam setLeaderList = sceneManager.GetUnitListParam(i, deckNum);

                    foreach (Transform children in child)
                    {
                        if (children.name == "UnitIcon")
                        {
                            // Empty slots show the shared noIcon sprite.
                            children.GetComponent<Image>().sprite = (setLeaderList == null) ? sceneManager.noIcon : GameManager.Instance.UnitIconImageMaster.GetImage(setLeaderList.ImageID);
                        }
                        else if (children.name == "TextLv")
                        {
                            children.GetComponent<TextMeshProUGUI>().text = sceneManager.GetSortTypeParam(setLeaderList);
                        }
                        else if (children.name == "Tokkou")
                        {
                            children.gameObject.SetActive(setLeaderList != null && GameManager.Instance.UnitMaster.IsBonusUnit(setLeaderList.ListID));
                        }
                    }

                    // Binds the slot button to its team, slot and unit ID; -1 marks an empty slot,
                    // which ButtonDeckSave rejects.
                    child.GetComponent<UnitListSelectButton>().SetDeckButton(sceneManager, this, i, deckNum, (setLeaderList == null) ? -1 : setLeaderList.ListID);

                    // During the tutorial, slot 0 of team 0 is handed to sceneManager, as the
                    // first list button is in SetUnitList.
                    if (base.gameObject.transform.root.gameObject.GetComponent<Unit>().classTutorialProcess.GetIsTutorialProcess())
                    {//チュートリアル中処理
                        if (i == 0)
                        {
                            if (deckNum == 0)
                            {
                                sceneManager.objTutorialProcessDeckIcon = child.gameObject;
                            }
                        }
                    }
                }
            }
        }

        #endregion デック生成

        #region ドラックアンドドロップ処理

        /// <summary>
        /// ユニットリストをタップ
        /// </summary>
        /// <param name="obj"></param>
        public void UnitListSelect(GameObject obj, int id)
        {
            //チーム入りしているユニットは変更不可
            UnitListParam listParam = sceneManager.GetUnitListParam(id);
            // Units already in the current team cannot be picked from the list; the tap is ignored
            // with no sound.
            if (listParam != null && listParam.DeckNums[sceneManager.deckIndex] != -1)
            {
                return;
            }

            // A previous list pick is lowered and unmarked first; if it was the same unit, the tap
            // is a cancel and all selection is cleared.
            if (objUnitListSelect != null)
            {
                objUnitListSelect.GetComponent<UnitListSelectButton>().selectFlag = false;
                objUnitListSelect.transform.localPosition = unitListSelectDefaultPositon;
                objUnitListSelect.transform.FindChild("UnitSelected").gameObject.SetActive(false);
                // Compares the stored ID with the tapped button's listID, not with the id
                // argument, so the two are expected to match.
                if (unitListSelectListId == obj.GetComponent<UnitListSelectButton>().listID)
                {
                    SoundManager.Instance.Play("se_cancel_01");
                    ResetUnitSelectPos();
                    return;
                }
            }
            objUnitListSelect = obj;
            objUnitListSelect.GetComponent<UnitListSelectButton>().selectFlag = true;
            unitListSelectListId = id;
            // Saved before raising the button, so it can later be restored by ResetUnitSelectPos.
            unitListSelectDefaultPositon = objUnitListSelect.transform.localPosition;
            objUnitListSelect.transform.FindChild("UnitSelected").gameObject.SetActive(true);
            // Raises the picked button to local y 10 as a visual mark.
            objUnitListSelect.transform.localPosition = new Vector3(objUnitListSelect.transform.localPosition.x, 10, objUnitListSelect.transform.localPosition.z);
            // The change background appears only for the first of the two taps; when a slot was
            // already waiting, the assignment below completes at once.
            if (objUnitDeckSelect == null)
            {
                SetUnitChangeBg(true);
            }

            // With a slot already waiting, the pair is complete: whoever held that slot is
            // unassigned, then this unit takes it.
            if (objUnitDeckSelect != null)
            {
                SoundManager.Instance.Play("se_unitchange");
                // Frees the slot first; otherwise two units would claim the same slot number in
                // the current team.
                ResetUnitListSelectDeck(sceneManager.deckIndex, objUnitDeckSelect.GetComponent<UnitListSelectButton>().deckNum);
                if (listParam != null)
                {
                    // Writes the slot number into this unit's entry for the current team, then
                    // updates the slot button's ID and icon to match.
                    listParam.DeckNums[sceneManager.deckIndex] = objUnitDeckSelect.GetComponent<UnitListSelectButton>().deckNum;
                    objUnitDeckSelect.GetComponent<UnitListSelectButton>().listID = listParam.ListID;
                    objUnitDeckSelect.transform.FindChild("UnitIcon").gameObject.GetComponent<Image>().sprite = GameManager.Instance.UnitIconImageMaster.GetImage(listParam.ImageID);
                    // List is rebuilt so the newly placed unit turns gray and the replaced one
                    // turns white again.
                    SetUnitList();
                    // Marks the team dirty only when a unit was actually placed.
                    deckUpdateFlag = true;
                    sceneManager.SetButtonEnable(objButtonSave, true, deckUpdateFlag);
                    SetLeaderSkillInfo();
                }
                // Clears both pending selections after the pair is handled, even if no unit was
                // found.
                ResetUnitSelectPos();
            }
            else
            {
                SoundManager.Instance.Play("se_ok_03");
            }

        }

        /// <summary>
        /// デックのユニット枠をタップ
        /// </summary>
        /// <param name="obj"></param>
        public void UnitDeckSelect(GameObject obj)
        {
            // Second tap with a slot already waiting: the two slots swap contents, including when
            // one or both are empty.
            if (objUnitDeckSelect != null)
            {
                //交換処理
                int preDeckNum = objUnitDeckSelect.GetComponent<UnitListSelectButton>().deckNum;
                int preListID = objUnitDeckSelect.GetComponent<UnitListSelectButton>().listID;
                // Both units are looked up by their current slot before anything is written; after
                // the first write the slot lookup would find a different unit. Example: slot 1
                // holds A and slot 4 holds B, so A's DeckNums becomes 3 and B's becomes 0.
                UnitListParam preListParam = sceneManager.GetUnitListParam(sceneManager.deckIndex, preDeckNum);
                int preImageId = -1;
                if (preListParam != null)
                {
                    preImageId = preListParam.ImageID;
                }

                int nowDeckNum = obj.GetComponent<UnitListSelectButton>().deckNum;
                int nowListID = obj.GetComponent<UnitListSelectButton>().listID;
                UnitListParam nowListParam = sceneManager.GetUnitListParam(sceneManager.deckIndex, nowDeckNum);
                int nowImageId = -1;
                if (nowListParam != null)
                {
                    nowImageId = nowListParam.ImageID;
                }

                // An empty slot has no unit to update, so only the button ID and icon move; listID
                // -1 then travels with the swap.
                if (preListParam != null)
                {
                    preListParam.DeckNums[sceneManager.deckIndex] = nowDeckNum;
                }
                objUnitDeckSelect.transform.FindChild("UnitIcon").gameObject.GetComponent<Image>().sprite = (nowImageId == -1) ? sceneManager.noIcon : GameManager.Instance.UnitIconImageMaster.GetImage(nowImageId);
                objUnitDeckSelect.GetComponent<UnitListSelectButton>().listID = nowListID;

                if (nowListParam != null)
                {
                    nowListParam.DeckNums[sceneManager.deckIndex] = preDeckNum;
                }
                obj.transform.FindChild("UnitIcon").gameObject.GetComponent<Image>().sprite = (preImageId == -1) ? sceneManager.noIcon : GameManager.Instance.UnitIconImageMaster.GetImage(preImageId);
                obj.GetComponent<UnitListSelectButton>().listID = preListID;

                // Same slot tapped twice swaps it with itself, changing nothing, so it is treated
                // as a cancel and does not mark the team dirty.
                if (unitDeckSelectNum != nowDeckNum)
                {
                    deckUpdateFlag = true;
                    sceneManager.SetButtonEnable(objButtonSave, true, deckUpdateFlag);
                    SoundManager.Instance.Play("se_unitchange");
                }
                else
                {
                    SoundManager.Instance.Play("se_cancel_01");
                }

                SetDeckStatus();
                ResetUnitSelectPos();
                SetLeaderSkillInfo();
            }
            else
            {
                // First tap on a slot: it is marked, raised and its slot number and position are
                // stored for the second tap.
                objUnitDeckSelect = obj;
                objUnitDeckSelect.GetComponent<UnitListSelectButton>().selectFlag = true;
                // Stored so the swap branch can tell a re-tap of the same slot from a tap on
                // another one.
                unitDeckSelectNum = objUnitDeckSelect.GetComponent<UnitListSelectButton>().deckNum;
                unitDeckSelectDefaultPositon = objUnitDeckSelect.transform.localPosition;
                objUnitDeckSelect.transform.FindChild("UnitSelected").gameObject.SetActive(true);
                objUnitDeckSelect.transform.localPosition = new Vector3(objUnitDeckSelect.transform.localPosition.x, 10, objUnitDeckSelect.transform.localPosition.z);
                if (objUnitListSelect == null)
                {
                    SetUnitChangeBg(true);
                }

                // A list unit was already waiting, so this tap completes the assignment, mirroring
                // the slot-waiting branch of UnitListSelect.
                if (objUnitListSelect != null)
                {
                    SoundManager.Instance.Play("se_unitchange");
                    // The unit currently in this slot is unassigned before the waiting list unit
                    // is written into it.
                    ResetUnitListSelectDeck(sceneManager.deckIndex, objUnitDeckSelect.GetComponent<UnitListSelectButton>().deckNum);
                    UnitListParam listParam = sceneManager.GetUnitListParam(objUnitListSelect.GetComponent<UnitListSelectButton>().listID);
                    if (listParam != null)
                    {
                        listParam.DeckNums[sceneManager.deckIndex] = objUnitDeckSelect.GetComponent<UnitListSelectButton>().deckNum;
                        obj.GetComponent<UnitListSelectButton>().listID = listParam.ListID;
                        objUnitDeckSelect.transform.FindChild("UnitIcon").gameObject.GetComponent<Image>().sprite = GameManager.Instance.UnitIconImageMaster.GetImage(listParam.ImageID);
                        SetUnitList();
                        deckUpdateFlag = true;
                        sceneManager.SetButtonEnable(objButtonSave, true, deckUpdateFlag);
                        SetLeaderSkillInfo();
                        SetUnitChangeBg(true);
                    }
                    ResetUnitSelectPos();
                }
                else
                {
                    SoundManager.Instance.Play("se_ok_03");
                }
            }
        }

        /// <summary>
        /// ユニットの選択状態を解除
        /// </summary>
        public void ResetUnitSelectPos()
        {
            // Lowers and unmarks both pending buttons back to their saved positions, then clears
            // all selection state and hides the change background.
            if (objUnitListSelect != null)
            {
                objUnitListSelect.GetComponent<UnitListSelectButton>().selectFlag = false;
                objUnitListSelect.transform.localPosition = unitListSelectDefaultPositon;
                objUnitListSelect.transform.FindChild("UnitSelected").gameObject.SetActive(false);
            }

            if (objUnitDeckSelect != null)
            {
                objUnitDeckSelect.GetComponent<UnitListSelectButton>().selectFlag = false;
                objUnitDeckSelect.transform.localPosition = unitDeckSelectDefaultPositon;
                objUnitDeckSelect.transform.FindChild("UnitSelected").gameObject.SetActive(false);
            }

            // Nulling both fields ends the two-tap exchange; the next tap starts a new one.
            objUnitListSelect = null;
            objUnitDeckSelect = null;
            unitListSelectListId = 0;
            unitDeckSelectNum = 0;
            SetUnitChangeBg(false);
        }

        /// <summary>
        /// ポップアップを閉じるボタン
        /// </summary>
        public void ButtonCloseSortView()
        {
            // Closes the sort popup and rebuilds the list, which applies the sort choice through
            // SetSortAction.
            SoundManager.Instance.Play("se_cancel_01");
            sceneManager.objSortSelectView.GetComponent<UnitBasePopup>().ClosePopup(null);
            SetUnitList();
        }

        #endregion ドラックアンドドロップ処理

        #region Deck Button処理

        /// <summary>
        /// Deckの編成を解除
        /// </summary>
        public void DeckRemove()
        {
            // Discards edits to the current team by rebuilding each unit's slot from the saved
            // GameData deck: -1 unless its ListID appears in mstCardIds, in which case the array
            // position becomes the slot.
            for (int i = 0; i < sceneManager.listUnitListParam.Count; i++)
            {
                sceneManager.listUnitListParam[i].DeckNums[sceneManager.deckIndex] = -1;
                // Example: if the saved deck's mstCardIds is [12, 7, ...], unit 7 gets slot 1 and
                // unit 12 slot 0; units not in the array end at -1.
                for(int j = 0; j < GameManager.Instance.GameData.userDeckList[sceneManager.deckIndex].mstCardIds.Length; j++)
                {
                    if (GameManager.Instance.GameData.userDeckList[sceneManager.deckIndex].mstCardIds[j] == sceneManager.listUnitListParam[i].ListID)
                    {
                        sceneManager.listUnitListParam[i].DeckNums[sceneManager.deckIndex] = j;
                    }
                }
            }

            // Redraws only the current team's slots from the restored DeckNums, using the same
            // name-to-slot mapping as SetDeckParam.
            foreach (Transform childDeck in objUnitDecks[sceneManager.deckIndex].transform)
            {
                int deckNum = -1;

                if (childDeck.name == "UnitIcon_1")
                {
                    deckNum = 0;
                }
                else if (childDeck.name == "UnitIcon_2")
                {
                    deckNum = 1;
                }
                else if (childDeck.name == "UnitIcon_3")
                {
                    deckNum = 2;
                }
                else if (childDeck.name == "UnitIcon_4")
                {
                    deckNum = 3;
                }
                else if (childDeck.name == "UnitIcon_5")
                {
                    deckNum = 4;
                }
                else if (childDeck.name == "UnitIcon_6")
                {
                    deckNum = 5;
                }

                if (deckNum == -1)
                {
                    continue;
                }

                UnitListParam setLeaderList = sceneManager.GetUnitListParam(sceneManager.deckIndex, deckNum);

                foreach (Transform childDeckChild in childDeck)
                {
                    if (childDeckChild.name == "UnitIcon")
                    {
                        childDeckChild.GetComponent<Image>().sprite = (setLeaderList == null) ? sceneManager.noIcon : GameManager.Instance.UnitIconImageMaster.GetImage(setLeaderList.ImageID);
                    }
                    else if (childDeckChild.name == "TextLv")
                    {
                        childDeckChild.GetComponent<TextMeshProUGUI>().text = sceneManager.GetSortTypeParam(setLeaderList);
                    }
                    else if (childDeckChild.name == "Tokkou")
                    {
                        childDeckChild.gameObject.SetActive(setLeaderList != null && GameManager.Instance.UnitMaster.IsBonusUnit(setLeaderList.ListID));
                    }
                }

                // Rebinds each slot button so its listID matches the restored state, which
                // ButtonDeckSave later reads.
                childDeck.GetComponent<UnitListSelectButton>().SetDeckButton(sceneManager, this, sceneManager.deckIndex, deckNum, (setLeaderList == null) ? -1 : setLeaderList.ListID);
            }

            // After the restore the team counts as unchanged, so the flag is cleared and save
            // follows the same rule as Init.
            SetUnitList();
            // Must be false before CallbackDeckUpdateErrorPopup retries the team move, or the move
            // would open the discard popup again.
            deckUpdateFlag = false;
            sceneManager.SetButtonEnable(objButtonSave, true, (sceneManager.deckEquipmentIndex != sceneManager.deckIndex || deckUpdateFlag) ? true : false);
            SetLeaderSkillInfo();
            SetUnitChangeBg(false);
        }

        /// <summary>
        /// Deckを初期化
        /// </summary>
        public void DeckReset()
        {
            // Frees slots 0 to 5 of the current team in every unit's DeckNums.
            for (int i = 0; i < 6; i++)
            {
                ResetUnitListSelectDeck(sceneManager.deckIndex, i);
            }

            // Every child carrying a slot button is emptied: listID -1, noIcon and a blank label.
            // Children without the component are left alone.
            foreach (Transform childDeck in objUnitDecks[sceneManager.deckIndex].transform)
            {
                UnitListSelectButton component = childDeck.GetComponent<UnitListSelectButton>();
                // The component check lets non-slot children like LeaderPanel pass without error.
                if(component != null)
                {
                    childDeck.GetComponent<UnitListSelectButton>().listID = -1;
                    foreach (Transform childDeckChild in childDeck)
                    {
                        if (childDeckChild.name == "UnitIcon")
                        {
                            childDeckChild.GetComponent<Image>().sprite = sceneManager.noIcon;
                        }
                        else if (childDeckChild.name == "TextLv")
                        {
                            childDeckChild.GetComponent<TextMeshProUGUI>().text = string.Empty;
                        }
                    }
                }
            }
            // An empty team is an unsaved edit; save stays enabled but ButtonDeckSave will refuse
            // it until all slots are filled.
            deckUpdateFlag = true;
            sceneManager.SetButtonEnable(objButtonSave, true, deckUpdateFlag);
            SetLeaderSkillInfo();
            SetUnitList();
        }


        /// <summary>
        /// ユニットリストの編成を行っているユニットを-1にする
        /// </summary>
        /// <param name="deckId"></param>
        /// <param name="deckNum"></param>
        public void ResetUnitListSelectDeck(int deckId, int deckNum)
        {
            // Clears the first unit found in the given slot of the given team; the early break
            // relies on each slot having at most one unit.
            for (int i = 0; i < sceneManager.listUnitListParam.Count; i++)
            {
                if (sceneManager.listUnitListParam[i].DeckNums[deckId] == deckNum)
                {
                    sceneManager.listUnitListParam[i].DeckNums[deckId] = -1;
                    // Stops after one match, so a slot that somehow had two units would keep the
                    // second.
                    break;
                }
            }
        }


        #endregion
        #endregion

        #region チーム自動編成

        /// <summary>
        /// チーム自動編成ボタン
        /// </summary>
        public void OpenAutoDeckSetView()
        {
            // Each opening passes -2, which changes no toggles but repaints the attribute buttons,
            // so toggles kept from the last time are shown correctly.
            SoundManager.Instance.Play("se_popup_02");
            SetAutoDeckAttribute(-2);
            SetAutoDeckSort(2); //一番初めは攻守共に高い設定

            objAutoDeckSetView.GetComponent<UnitBasePopup>().ShowPopup(null);
        }

        /// <summary>
        /// 戻るボタンタップ
        /// </summary>
        public void ButtonCloseAutoDeckSetView()
        {
            SoundManager.Instance.Play("se_cancel_01");
            objAutoDeckSetView.GetComponent<UnitBasePopup>().ClosePopup(null);
        }

        /// <summary>
        /// チームを自動編成
        /// </summary>
        public void AutoSetDeck()
        {
            // Builds the current team automatically: all units are unassigned from it, units with
            // a selected attribute fill slots first in sorted order, and units with unselected
            // attributes top it up.
            SoundManager.Instance.Play("se_ok_03");
            //編成を全て解除
            for (var i = 0; i < sceneManager.listUnitListParam.Count; i++)
            {
                sceneManager.listUnitListParam[i].DeckNums[sceneManager.deckIndex] = -1;
            }
            //一時変数
            List<UnitListParam> waitTempList = new List<UnitListParam>();
            // Number of units with a selected attribute; decides below whether the second fill
            // pass runs.
            int attributeCount = 0;
            int setDeckNum = 0;

            //特性を選んでいないもの以外を一時変数に格納
            for (int i = 0; i < sceneManager.listUnitListParam.Count; i++)
            {
                // GetElement turns the unit's Element into an index into the five toggles.
                if (buttonAutoSelectAttributeFlag[sceneManager.GetElement(sceneManager.listUnitListParam[i].Element)])
                {
                    waitTempList.Add(sceneManager.listUnitListParam[i]);
                    attributeCount++;
                }
            }

            // Both passes sort in descending order by subtracting a from b. Example: units (attack
            // 300, HP 500) and (400, 200): type 0 puts the 400 attack first, type 1 the 500 HP
            // first, type 2 compares 800 with 600 and puts the first unit first.
            if (attributeCount > 0)
            {
                if (autoDeckSetSortType == 0)
                {//攻撃力高い順
                    // Sorting waitTempList does not reorder the shared unit list; only DeckNums of
                    // matching units are changed.
                    waitTempList.Sort((UnitListParam a, UnitListParam b) => b.Attack - a.Attack);
                }
                else if (autoDeckSetSortType == 1)
                {//HP高い順
                    waitTempList.Sort((UnitListParam a, UnitListParam b) => b.HitPoint - a.HitPoint);
                }
                else if (autoDeckSetSortType == 2)
                {//攻守共に高い順
                    waitTempList.Sort((UnitListParam a, UnitListParam b) => b.Attack + b.HitPoint - (a.Attack + a.HitPoint));
                }

                // Sorted units get slots 0, 1, 2 and so on; the inner loop finds the same unit in
                // the shared list by ListID and writes its slot there.
                for (int i = 0; i < waitTempList.Count; i++)
                {
                    for (int j = 0; j < sceneManager.listUnitListParam.Count; j++)
                    {
                        if (waitTempList[i].ListID == sceneManager.listUnitListParam[j].ListID)
                        {
                            sceneManager.listUnitListParam[j].DeckNums[sceneManager.deckIndex] = setDeckNum;
                            setDeckNum++;
                            break;
                        }
                    }

                    // Stops once six slots are taken, so at most slots 0-5 are assigned.
                    if (setDeckNum >= 6)
                    {
                        break;
                    }
                }
            }

            //6体に届かない場合は特性を選んでいないものから補充
            List<UnitListParam> noAttributeTempList = new List<UnitListParam>();
            // Runs only when fewer than six units matched the chosen attributes; setDeckNum
            // continues from where the first pass stopped.
            if (attributeCount < 6)
            {
                for (int i = 0; i < sceneManager.listUnitListParam.Count; i++)
                {
                    // Picks exactly the units the first pass skipped, so no unit is placed twice.
                    if (!buttonAutoSelectAttributeFlag[sceneManager.GetElement(sceneManager.listUnitListParam[i].Element)])
                    {
                        noAttributeTempList.Add(sceneManager.listUnitListParam[i]);
                    }
                }

                if (autoDeckSetSortType == 0)
                {//攻撃力高い順
                    noAttributeTempList.Sort((UnitListParam a, UnitListParam b) => b.Attack - a.Attack);
                }
                else if (autoDeckSetSortType == 1)
                {//HP高い順
                    noAttributeTempList.Sort((UnitListParam a, UnitListParam b) => b.HitPoint - a.HitPoint);
                }
                else if (autoDeckSetSortType == 2)
                {//攻守共に高い順
                    noAttributeTempList.Sort((UnitListParam a, UnitListParam b) => b.Attack + b.HitPoint - (a.Attack + a.HitPoint));
                }

                // With fewer than six units in total, the remaining slots stay empty and show
                // noIcon below.
                for (int i = 0; i < noAttributeTempList.Count; i++)
                {
                    for (int j = 0; j < sceneManager.listUnitListParam.Count; j++)
                    {
                        if (noAttributeTempList[i].ListID == sceneManager.listUnitListParam[j].ListID)
                        {
                            sceneManager.listUnitListParam[j].DeckNums[sceneManager.deckIndex] = setDeckNum;
                            setDeckNum++;
                            break;
                        }
                    }

                    if (setDeckNum >= 6)
                    {
                        break;
                    }
                }
            }

            //選択を補充したものを枠に入れていく
            foreach (Transform childDeck in objUnitDecks[sceneManager.deckIndex].transform)
            {
                // Redraws the current team's slots from the new DeckNums with the same
                // name-to-slot mapping as SetDeckParam.
                int deckNum = -1;

                if (childDeck.name == "UnitIcon_1")
                {
                    deckNum = 0;
                }
                else if (childDeck.name == "UnitIcon_2")
                {
                    deckNum = 1;
                }
                else if (childDeck.name == "UnitIcon_3")
                {
                    deckNum = 2;
                }
                else if (childDeck.name == "UnitIcon_4")
                {
                    deckNum = 3;
                }
                else if (childDeck.name == "UnitIcon_5")
                {
                    deckNum = 4;
                }
                else if (childDeck.name == "UnitIcon_6")
                {
                    deckNum = 5;
                }

                if (deckNum == -1)
                {
                    continue;
                }

                UnitListParam setLeaderList = sceneManager.GetUnitListParam(sceneManager.deckIndex, deckNum);

                foreach (Transform childDeckChild in childDeck)
                {
                    if (childDeckChild.name == "UnitIcon")
                    {
                        childDeckChild.GetComponent<Image>().sprite = (setLeaderList == null) ? sceneManager.noIcon : GameManager.Instance.UnitIconImageMaster.GetImage(setLeaderList.ImageID);
                    }
                    else if (childDeckChild.name == "TextLv")
                    {
                        childDeckChild.GetComponent<TextMeshProUGUI>().text = sceneManager.GetSortTypeParam(setLeaderList);
                    }
                    else if (childDeckChild.name == "Tokkou")
                    {
                        childDeckChild.gameObject.SetActive(setLeaderList != null && GameManager.Instance.UnitMaster.IsBonusUnit(setLeaderList.ListID));
                    }
                }

                childDeck.GetComponent<UnitListSelectButton>().SetDeckButton(sceneManager, this, sceneManager.deckIndex, deckNum, (setLeaderList == null) ? -1 : setLeaderList.ListID);
            }

            // After the slots are filled the team is marked dirty; it is not saved until the save
            // button is used. The popup closes at the end.
            waitTempList = null;
            noAttributeTempList = null;
            deckUpdateFlag = true;
            sceneManager.SetButtonEnable(objButtonSave, true, deckUpdateFlag);
            SetUnitList();
            SetLeaderSkillInfo();
            objAutoDeckSetView.GetComponent<UnitBasePopup>().ClosePopup(null);
        }

        /// <summary>
        /// 自動編成並び方向タップ
        /// </summary>
        /// <param name="type"></param>
        public void ButtonAutoDeckSort(int type)
        {
            SoundManager.Instance.Play("se_ok_03");
            SetAutoDeckSort(type);
        }

        /// <summary>
        /// 自動編成並び方向に合致する処理
        /// </summary>
        /// <param name="type"></param>
        public void SetAutoDeckSort(int type)
        {
            // Stores the chosen order and repaints the buttons; the chosen one is white with its
            // Button disabled, so tapping it again does nothing.
            autoDeckSetSortType = type;
            for (var i = 0; i < objButtonAutoDeckSort.Length; i++)
            {
                // Button array position i stands for sort type i, so the array order must match
                // the 0/1/2 meanings used in AutoSetDeck.
                if (autoDeckSetSortType == i)
                {
                    objButtonAutoDeckSort[i].GetComponent<Image>().color = Color.white;
                    objButtonAutoDeckSort[i].GetComponent<Button>().enabled = false;
                    objButtonAutoDeckSort[i].GetComponentInChildren<TextMeshProUGUI>().color = Color.white;
                }
                else
                {
                    objButtonAutoDeckSort[i].GetComponent<Image>().color = Color.gray;
                    objButtonAutoDeckSort[i].GetComponent<Button>().enabled = true;
                    objButtonAutoDeckSort[i].GetComponentInChildren<TextMeshProUGUI>().color = Color.gray;
                }
            }
        }

        /// <summary>
        /// 自動編成特性タップ
        /// </summary>
        /// <param name="type"></param>
        public void ButtonAutoDeckAttribute(int type)
        {
            SoundManager.Instance.Play("se_ok_03");
            SetAutoDeckAttribute(type);
        }

        /// <summary>
        /// 自動編成特性に合致する処理
        /// </summary>
        /// <param name="type"></param>
        public void SetAutoDeckAttribute(int type)
        {
            // Types 0-4 flip one attribute toggle; -1 is the select-all button; any other value,
            // such as -2 from OpenAutoDeckSetView, only repaints.
            if (type >= 0 && type < 5)
            {
                buttonAutoSelectAttributeFlag[type] = (buttonAutoSelectAttributeFlag[type]) ? false : true;
            }
            else if (type == -1)
            {
                //全選択のタップ処理、一つの項目でも未選択の場合は全てOnにする
                bool result = ((System.Array.IndexOf(buttonAutoSelectAttributeFlag, false)) >= 0) ? false : true;
                // Select-all: result is true only when every toggle is on, in which case all are
                // turned off; otherwise all are turned on. Example: [true, false, true, true,
                // true] becomes all true.
                for (int i = 0; i < buttonAutoSelectAttributeFlag.Length; i++)
                {
                    buttonAutoSelectAttributeFlag[i] = (result) ? false : true;
                }
            }

            // Repaints by position, so the button array must not be longer than the five toggles.
            for (var i = 0; i < objButtonAutoDeckAttribute.Length; i++)
            {
                if (buttonAutoSelectAttributeFlag[i])
                {
                    objButtonAutoDeckAttribute[i].GetComponent<Image>().color = Color.white;
                    objButtonAutoDeckAttribute[i].GetComponentInChildren<TextMeshProUGUI>().color = Color.white;
                }
                else
                {
                    objButtonAutoDeckAttribute[i].GetComponent<Image>().color = Color.gray;
                    objButtonAutoDeckAttribute[i].GetComponentInChildren<TextMeshProUGUI>().color = Color.gray;
                }
            }
        }

        /// <summary>
        /// チームリセットのOpenView
        /// </summary>
        public void OpenResetView()
        {
            SoundManager.Instance.Play("se_popup_02");
            // Yes/No popup; CallbackResetPopup receives 1 for yes.
            PopupManager.Instance.ShowPopupYesNo("", "現在表示しているチームにセットされたユニットが全て解除されますが、よろしいですか？", CallbackResetPopup, false);
        }

        /// <summary>
        /// チームを初期化
        /// </summary>
        public void CallbackResetPopup(int result)
        {
            // Only a result of 1 clears the team; any other value just plays the cancel sound.
            if (result == 1)
            {
                SoundManager.Instance.Play("se_ok_03");
                DeckReset();
            }
            else
            {
                SoundManager.Instance.Play("se_cancel_01");
            }
        }

        #endregion

        #region チームリーダー周り

        /// <summary>
        /// チームステータスの計算
        /// </summary>
        public void SetDeckStatus()
        {
            // Header shows the team as 1-based out of 8.
            objDeckNum.GetComponent<TextMeshProUGUI>().text = "チーム" + (sceneManager.deckIndex + 1) + "/8";
            int hp = 0;
            int at = 0;

            // Totals sum HP and attack of every unit holding any slot in the current team.
            for (int i = 0; i < sceneManager.listUnitListParam.Count; i++)
            {
                if (sceneManager.listUnitListParam[i].DeckNums[sceneManager.deckIndex] != -1)
                {
                    hp = hp + sceneManager.listUnitListParam[i].HitPoint;
                    at = at + sceneManager.listUnitListParam[i].Attack;
                }
            }

            objDeckHp.GetComponent<TextMeshProUGUI>().text = hp.ToString();
            objDeckAtk.GetComponent<TextMeshProUGUI>().text = at.ToString();


            // Previous arrow hidden on the first team and next arrow on the last, though swipes in
            // ButtonDeckReview and ButtonDeckNext still wrap.
            objButtonReview.SetActive((sceneManager.deckIndex > 0) ? true : false);
            objButtonNext.SetActive((sceneManager.deckIndex < 7) ? true : false);

            // Redraws and rebinds the current team's slots, so every SetUnitList call keeps the
            // panel in step with DeckNums.
            foreach (Transform childDeck in objUnitDecks[sceneManager.deckIndex].transform)
            {
                int deckNum = -1;

                if (childDeck.name == "UnitIcon_1")
                {
                    deckNum = 0;
                }
                else if (childDeck.name == "UnitIcon_2")
                {
                    deckNum = 1;
                }
                else if (childDeck.name == "UnitIcon_3")
                {
                    deckNum = 2;
                }
                else if (childDeck.name == "UnitIcon_4")
                {
                    deckNum = 3;
                }
                else if (childDeck.name == "UnitIcon_5")
                {
                    deckNum = 4;
                }
                else if (childDeck.name == "UnitIcon_6")
                {
                    deckNum = 5;
                }

                if (deckNum == -1)
                {
                    continue;
                }

                UnitListParam setLeaderList = sceneManager.GetUnitListParam(sceneManager.deckIndex, deckNum);

                foreach (Transform childDeckChild in childDeck)
                {
                    if (childDeckChild.name == "UnitIcon")
                    {
                        childDeckChild.GetComponent<Image>().sprite = (setLeaderList == null) ? sceneManager.noIcon : GameManager.Instance.UnitIconImageMaster.GetImage(setLeaderList.ImageID);
                    }
                    else if (childDeckChild.name == "TextLv")
                    {
                        childDeckChild.GetComponent<TextMeshProUGUI>().text = sceneManager.GetSortTypeParam(setLeaderList);
                    }
                    else if (childDeckChild.name == "Tokkou")
                    {
                        childDeckChild.gameObject.SetActive(setLeaderList != null && GameManager.Instance.UnitMaster.IsBonusUnit(setLeaderList.ListID));
                    }
                }

                childDeck.GetComponent<UnitListSelectButton>().SetDeckButton(sceneManager, this, sceneManager.deckIndex, deckNum, (setLeaderList == null) ? -1 : setLeaderList.ListID);
            }
        }


        /// <summary>
        /// 移動終了後のデックの位置調整
        /// </summary>
        public void SetDeckPos()
        {
            // Places the strip at once with no tween, keeping its y and z; Init uses it so the
            // screen opens already on the current team.
            float positionX = DeckDefaultX - (DeckWidth * sceneManager.deckIndex);
            objDeck.transform.localPosition = new Vector3(positionX, objDeck.transform.localPosition.y, objDeck.transform.localPosition.z);
        }

        /// <summary>
        /// 保存時にデッキに空いている箇所がある場合のエラーポップアップ
        /// </summary>
        public void OpenSaveErrorView()
        {
            // Shown by ButtonDeckSave when any slot is still empty; closing only plays a sound.
            SoundManager.Instance.Play("se_popup_01");
            PopupManager.Instance.ShowPopup("", "チーム内のユニット枠に空きがある為、保存できません", PopupMode.CloseCloseIcon, result => {
                SoundManager.Instance.Play("se_cancel_01");
            });
        }

        /// <summary>
        /// セーブボタンを押した際のユーザーデータ送信処理
        /// </summary>
        public void ButtonDeckSave()
        {
            // First pass only validates: every child except LeaderPanel must carry a slot button,
            // and any slot with listID -1 stops the save.
            foreach (Transform childDeck in objUnitDecks[sceneManager.deckIndex].transform)
            {
                if (childDeck.name == "LeaderPanel")
                {
                    continue;
                }

                // A child other than LeaderPanel without UnitListSelectButton would make
                // GetComponent return null here.
                if (childDeck.GetComponent<UnitListSelectButton>().listID == -1)
                {
                    OpenSaveErrorView();
                    return;
                }
            }

            // Second pass collects the six unit IDs in slot order, using the same name-to-slot
            // mapping.
            int[] saveArray = new int[6];

            foreach (Transform childDeck in objUnitDecks[sceneManager.deckIndex].transform)
            {
                if (childDeck.name == "UnitIcon_1")
                {
                    saveArray[0] = childDeck.GetComponent<UnitListSelectButton>().listID;
                }
                else if (childDeck.name == "UnitIcon_2")
                {
                    saveArray[1] = childDeck.GetComponent<UnitListSelectButton>().listID;
                }
                else if (childDeck.name == "UnitIcon_3")
                {
                    saveArray[2] = childDeck.GetComponent<UnitListSelectButton>().listID;
                }
                else if (childDeck.name == "UnitIcon_4")
                {
                    saveArray[3] = childDeck.GetComponent<UnitListSelectButton>().listID;
                }
                else if (childDeck.name == "UnitIcon_5")
                {
                    saveArray[4] = childDeck.GetComponent<UnitListSelectButton>().listID;
                }
                else if (childDeck.name == "UnitIcon_6")
                {
                    saveArray[5] = childDeck.GetComponent<UnitListSelectButton>().listID;
                }
            }

            SoundManager.Instance.Play("se_ok_03");
            // Loading overlay stays up until CallbackDeckSet hides it on either outcome.
            PopupManager.ShowNowLoading(true);

            // The tutorial step is advanced when the button is pressed, before the server replies.
            if (base.gameObject.transform.root.gameObject.GetComponent<Unit>().classTutorialProcess.GetIsTutorialProcess())
            {//チュートリアル中
                //保存ボタンを押したタイミング
                base.gameObject.transform.root.gameObject.GetComponent<Unit>().classTutorialProcess.GotoNextProcess(TutorialProcessType.UnitSave);
            }

            // The server takes a 1-based team number, so deckIndex 0 is sent as 1; the six IDs
            // follow in slot order.
            NetworkSCWebManager.Instance.DeckSet(sceneManager.deckIndex + 1, saveArray[0], saveArray[1], saveArray[2], saveArray[3], saveArray[4], saveArray[5], CallbackDeckSet);
        }

        /// <summary>
        /// デッキ保存
        /// </summary>
        public void CallbackDeckSet(NwSCWebRequestBase req)
        {
            // On failure local data stays as it was and the team stays dirty. In the tutorial the
            // only choice is to retry, which repeats the whole save including validation.
            if (req.ErrorCode != NetworkSCWebError.NoError)
            {
                PopupManager.ShowNowLoading(false);
                SoundManager.Instance.Play("se_popup_01");
                // Outside the tutorial the error can just be closed, leaving the edits in place
                // for another try.
                if (base.gameObject.transform.root.gameObject.GetComponent<Unit>().classTutorialProcess.GetIsTutorialProcess())
                {
                    PopupManager.Instance.ShowPopup("エラー", req.ErrorMessage + "\nリトライします", PopupMode.OK, result => {
                        ButtonDeckSave();
                    });
                }
                else
                {
                    PopupManager.Instance.ShowPopup("エラー", req.ErrorMessage, PopupMode.CloseCloseIcon, result => {
                        SoundManager.Instance.Play("se_cancel_01");
                    });
                }
                return;
            }

            // On success the saved GameData deck is overwritten slot by slot from the buttons, so
            // DeckRemove will later restore to this state.
            foreach (Transform childDeck in objUnitDecks[sceneManager.deckIndex].transform)
            {
                if (childDeck.name == "UnitIcon_1")
                {
                    GameManager.Instance.GameData.userDeckList[sceneManager.deckIndex].mstCardIds[0] = childDeck.GetComponent<UnitListSelectButton>().listID;
                    // Each saved unit also has its new flag cleared.
                    sceneManager.SetNewFlagOff(childDeck.GetComponent<UnitListSelectButton>().listID);
                }
                else if (childDeck.name == "UnitIcon_2")
                {
                    GameManager.Instance.GameData.userDeckList[sceneManager.deckIndex].mstCardIds[1] = childDeck.GetComponent<UnitListSelectButton>().listID;
                    sceneManager.SetNewFlagOff(childDeck.GetComponent<UnitListSelectButton>().listID);
                }
                else if (childDeck.name == "UnitIcon_3")
                {
                    GameManager.Instance.GameData.userDeckList[sceneManager.deckIndex].mstCardIds[2] = childDeck.GetComponent<UnitListSelectButton>().listID;
                    sceneManager.SetNewFlagOff(childDeck.GetComponent<UnitListSelectButton>().listID);
                }
                else if (childDeck.name == "UnitIcon_4")
                {
                    GameManager.Instance.GameData.userDeckList[sceneManager.deckIndex].mstCardIds[3] = childDeck.GetComponent<UnitListSelectButton>().listID;
                    sceneManager.SetNewFlagOff(childDeck.GetComponent<UnitListSelectButton>().listID);
                }
                else if (childDeck.name == "UnitIcon_5")
                {
                    GameManager.Instance.GameData.userDeckList[sceneManager.deckIndex].mstCardIds[4] = childDeck.GetComponent<UnitListSelectButton>().listID;
                    sceneManager.SetNewFlagOff(childDeck.GetComponent<UnitListSelectButton>().listID);
                }
                else if (childDeck.name == "UnitIcon_6")
                {
                    GameManager.Instance.GameData.userDeckList[sceneManager.deckIndex].mstCardIds[5] = childDeck.GetComponent<UnitListSelectButton>().listID;
                    sceneManager.SetNewFlagOff(childDeck.GetComponent<UnitListSelectButton>().listID);
                }
            }

            // Saved data now matches the screen: the flag is cleared, and this team becomes the
            // equipped one, so save stays disabled until the next edit or team change.
            deckUpdateFlag = false;
            sceneManager.SetButtonEnable(objButtonSave, true, deckUpdateFlag);
            sceneManager.deckEquipmentIndex = sceneManager.deckIndex;
            // Shows the equipment view, because the shown team now equals deckEquipmentIndex, and
            // rebuilds the list to drop the new marks.
            SetEquipment();
            SetUnitList();
            Debug.Log("Save OK");
            // In the tutorial the scenario continues through UnitStartAction after a successful
            // save.
            if (base.gameObject.transform.root.gameObject.GetComponent<Unit>().classTutorialProcess.GetIsTutorialProcess())
            {//チュートリアル中
                Debug.Log("GetIsTutorialProcess OK");
                base.gameObject.transform.root.gameObject.GetComponent<UnitStartAction>().CallbackSenario100000302();
            }
            PopupManager.ShowNowLoading(false);
        }

        /// <summary>
        /// 更新処理に含まれる選択済みのチーム入りユニットをタップした際
        /// </summary>
        /// <param name="result"></param>
        public void CallbackDeckUpdateErrorPopup(int result)
        {
            // Yes in the discard popup: edits are dropped through DeckRemove, which clears
            // deckUpdateFlag, then the stored move is retried in its direction.
            if (result == 1)
            {
                DeckRemove();
                // Forward when the wanted index is above the current one, otherwise backward; with
                // the flag cleared the retried call really moves.
                if (deckNextIndex > sceneManager.deckIndex)
                {
                    ButtonDeckNext();
                }
                else
                {
                    ButtonDeckReview();
                }
            }
            else
            {
                SoundManager.Instance.Play("se_cancel_01");
            }
        }

        /// <summary>
        /// 装備Viewの表示非表示
        /// </summary>
        public void SetEquipment()
        {
            // The equipment view appears only while the shown team is the equipped team.
            if (sceneManager.deckEquipmentIndex == sceneManager.deckIndex)
            {
                objDeckEquipment.SetActive(true);
            }
            else
            {
                objDeckEquipment.SetActive(false);
            }
        }
        #endregion デック周り

        #region フリックの処理

        /// <summary>
        /// フリック処理中はtrueを返す
        /// </summary>
        /// <returns></returns>
        public bool CheckFlick()
        {
            //フリックしていなければ最初の処理を終える
            if (flickStartPos == Vector2.zero)
            {
                return false;
            }

            // Returns true only while a press is tracked and the pointer has moved at least 10
            // pixels horizontally from its start. Example: start x 200, now 205 gives false; now
            // 215 gives true. Vertical movement is not checked.
            bool returnFlag = true;

            //フリックの移動距離をチェック
            Vector2 tempDistance = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
            // Inside the 10-pixel band on either side the press still counts as a tap, not a
            // flick.
            if (tempDistance.x < flickStartPos.x + 10 && tempDistance.x > flickStartPos.x - 10)
            {
                return false;
            }

            return returnFlag;
        }

        #endregion

        #region ボタンフリック処理

        /// <summary>
        /// フリック判定
        /// </summary>
        private void FlickCollision()
        {
            //ポップアップ出ている時や編成中は動作しない
            if (sceneManager.objUnitDetail.GetActive() || dragFlag || objAutoDeckSetView.GetActive() || PopupManager.Instance.IsOpen)
            {
                // While any popup, the unit detail or the auto-team view is open, or dragFlag is
                // set, no swipe is handled and the marker is parked each frame.
                sceneManager.objFlickPoint.GetComponent<FlickColliderManager>().ResetFlickPoint(new Vector3(-550, -280, 0));
                return;
            }

            // Set only on a release this frame; the swipe is judged once, then tracking resets.
            bool flickFlag = false;

            // Mouse press takes priority; a touch start is checked only when no mouse button went
            // down this frame.
            if (Input.GetMouseButtonDown(0))
            {
                //フリック開始
                flickStartPos = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
                // Moves the flick marker to the press point in world space, keeping this object's
                // z, so CheckFlickPoint can test where the swipe began.
                Vector2 tempPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                sceneManager.objFlickPoint.transform.position = new Vector3(tempPos.x, tempPos.y, base.gameObject.transform.position.z);
            }
            else if (Input.touchCount > 0)
            {
                //フリック開始
                Touch touch = Input.GetTouch(0);
                // Only the touch's Began phase starts a swipe; later phases of the same touch are
                // ignored here.
                if (touch.phase == TouchPhase.Began)
                {
                    flickStartPos = new Vector2(Input.GetTouch(0).position.x, Input.GetTouch(0).position.y);
                    // Marker position uses Input.mousePosition, not the touch position used for
                    // flickStartPos.
                    Vector2 tempPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                    sceneManager.objFlickPoint.transform.position = new Vector3(tempPos.x, tempPos.y, base.gameObject.transform.position.z);
                }
            }

            // Release ends the swipe and records its end point, from the mouse or from the first
            // touch's Ended phase.
            if (Input.GetMouseButtonUp(0))
            {
                //フリック判定＆フリック終了座標取得
                flickFlag = true;
                flickEndPos = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
            }
            else if (Input.touchCount > 0)
            {
                // フリック判定＆フリック終了座標取得
                Touch touch = Input.GetTouch(0);
                if (touch.phase == TouchPhase.Ended)
                {
                    flickFlag = true;
                    flickEndPos = new Vector2(Input.GetTouch(0).position.x, Input.GetTouch(0).position.y);
                }
            }

            // Swipe distances are end minus start in screen pixels.
            if (flickFlag)
            {
                //距離を取得
                float distanceX = flickEndPos.x - flickStartPos.x;
                float distanceY = flickEndPos.y - flickStartPos.y;

                // The move only happens when the flick marker check passes.
                if (sceneManager.objFlickPoint.GetComponent<FlickColliderManager>().CheckFlickPoint(0))
                {
                    // Over 100 pixels left moves to the next team, over 100 right to the previous
                    // one. Example: start x 500, end 350 gives -150, so next team; a 60-pixel move
                    // does nothing.
                    if (distanceX < -100)
                    {
                        ButtonDeckNext();
                    }
                    else if (distanceX > 100)
                    {
                        ButtonDeckReview();
                    }
                }

                //リセット
                flickStartPos = Vector2.zero;
                // Tracking resets after every release whether or not the team changed, so the next
                // press starts fresh and CheckFlick returns false.
                flickEndPos = Vector2.zero;
                sceneManager.objFlickPoint.GetComponent<FlickColliderManager>().ResetFlickPoint(new Vector3(-550, -280, 0));
            }
        }

        #endregion ボタンフリック処理

        #region リーダースキル関連

        /// <summary>
        /// リーダースキルの情報を上部に出す
        /// </summary>
        public void SetLeaderSkillInfo()
        {
            // Slot 0 of the current team is the leader; its skill name and text fill the header,
            // which is hidden when slot 0 is empty.
            UnitListParam leaderUnit = sceneManager.GetUnitListParam(sceneManager.deckIndex, 0);
            if(leaderUnit != null)
            {
                objLeaderSkill.SetActive(true);
                // Skill ID comes from the unit master entry for the leader's ListID, then name and
                // text come from the leader skill master.
                int leaderSkillID = GameManager.Instance.UnitMaster.GetUnit(leaderUnit.ListID).LeaderSkillId;
                objTextLeaderSkillName.GetComponent<TextMeshProUGUI>().text = GameManager.Instance.LeaderSkillMaster.GetSkillData(leaderSkillID).Name;
                objTextLeaderSkillInfo.GetComponent<TextMeshProUGUI>().text = GameManager.Instance.LeaderSkillMaster.GetSkillData(leaderSkillID).Text;
            }
            else
            {
                objLeaderSkill.SetActive(false);
            }
        }

        #endregion

        #region カスタム時のユニットの背景

        /// <summary>
        /// カスタム時のユニットの背景　有効化/無効化
        /// </summary>
        public void SetUnitChangeBg(bool flag)
        {
            // Shows or hides the change background and moves this panel in draw order among its
            // siblings: index 16 while a selection is pending, index 1 otherwise.
            objUnitChangeBg.SetActive(flag);
            if (!flag)
            {//前面
                base.gameObject.transform.SetSiblingIndex(1);
            }
            else
            {//背面
                base.gameObject.transform.SetSiblingIndex(16);
            }
        }

        #endregion

        #region デバッグ処理

        /// <summary>
        /// Cancels any pending list or slot selection with the cancel sound.
        /// </summary>
        public void ButtonSelectCancel()
        {
            SoundManager.Instance.Play("se_cancel_01");
            ResetUnitSelectPos();
        }

        #endregion デバッグ処理

    }
}
