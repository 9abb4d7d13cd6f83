/*
 * Builds the collection screen. On start it shows a loading indicator, fades the screen in and
 * requests collection data. The response callback fills a sorted list of units whose open date has
 * passed, shows the collected and total counts with a percentage, then lays out rows of six icon
 * slots. Collected slots get an icon and a long-press button that opens a max-level unit detail.
 * The town button fades out and switches scene.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace Circle
{
    public class Collection : MonoBehaviour
    {
        // classの参照
        public GameObject objUnitListParent;
        public GameObject objTextUnitNum;
        public GameObject objTextUnitAvarage;
        public GameObject objUnitDetail;

        [SerializeField]
        private RectTransform prefabViewUnitList;

        public List<CollectionUnitListParam> listCollectionParam = new List<CollectionUnitListParam>();

        // 図鑑リストセット
        public void SetListParam()
        {
            // A new list is made on each call, so a repeated response does not append duplicate
            // entries.
            this.listCollectionParam = new List<CollectionUnitListParam>();



            // まずは、全てのユニットの個数をセットする
            Dictionary<int, Circle.Data.UnitMaster.Unit> dictUnitMaster = GameManager.Instance.UnitMaster.GetUnitMaster();
            foreach (KeyValuePair<int, Circle.Data.UnitMaster.Unit> pair in dictUnitMaster)
            {
                // ユニットの解禁日が登録してあったら
                if(    pair.Value.OpenDate != string.Empty
                    && pair.Value.OpenDate != null
                    )
                {
                    // Only units whose open date is non-null, non-empty and earlier than the local
                    // clock are listed; DateTime.Parse reads the text in the current culture and
                    // throws if it cannot parse it.
                    DateTime openDateUnit = System.DateTime.Parse(pair.Value.OpenDate);
                    if (System.DateTime.Now > openDateUnit)
                    {
                        
                        CollectionUnitListParam collectionUnitListParam = new CollectionUnitListParam();
                        Debug.Log("UnitId = " + pair.Key);
                        collectionUnitListParam.UnitID = pair.Key;
                        // CollectionId is stored only for the sort below, which orders entries by
                        // ascending CollectionId using subtraction.
                        collectionUnitListParam.CollectionId = pair.Value.CollectionId;
                        this.listCollectionParam.Add(collectionUnitListParam);
                    }
                }
                 
            }

            // プロパティで指定したフィールドの値を基準に昇順ソートを行う
            this.listCollectionParam.Sort((a, b) => a.CollectionId - b.CollectionId);


            // 図鑑個数を表示
            int collectionNum = GameManager.Instance.GameData.collectionList.Count;
            // The collected count comes from the player's data and the total from released units.
            // For example, 7 collected of 20 released shows "007/020".
            int listNum = listCollectionParam.Count;
            objTextUnitNum.GetComponent<TextMeshProUGUI>().text = collectionNum.ToString("000")  + "/" + listNum.ToString("000");

            // 図鑑率を表示
            float collectionAvarage = (float)collectionNum / (float)listNum;

            // For example, 7 / 20 = 0.35, and 0.35 times 100 is 35, which is shown with one
            // decimal as "35.0%".
            collectionAvarage = collectionAvarage * 100;

            objTextUnitAvarage.GetComponent<TextMeshProUGUI>().text = collectionAvarage.ToString("F1") + "%";

        }

        // 図鑑リストの設置
        public void SetList()
        {

            // listnum walks listCollectionParam across all rows, so slots follow the CollectionId
            // order.
            var listnum = 0;

            int numOfList = this.listCollectionParam.Count;
            // Rows hold six units, and any remainder adds one more row. For example, 14 units
            // gives 14 / 6 = 2 full rows plus 1, so 3 rows and 18 slots, of which the last 4 are
            // hidden below.
            int row = numOfList / 6;
            int line;
            if (numOfList % 6 == 0)
            {
                line = 0;
            }
            else
            {
                line = 1;
            }
            int yNumNum = row + line;

            //コレクションの列とかを生成する。
            RectTransform[] rectList_row = new RectTransform[yNumNum];
            for (int m = 0; m < rectList_row.Length; m++)
            {
                rectList_row[m] = Instantiate(prefabViewUnitList);
                rectList_row[m].SetParent(objUnitListParent.transform, false);

                // Every child of a row prefab is treated as a slot, except the background object
                // named Panel.
                foreach(Transform child in rectList_row[m].transform)
                {
                    // BG用の張りボは飛ばす
                    if (child.name == "Panel")
                    {
                        continue;
                    }

                    if (listnum < this.listCollectionParam.Count)
                    {
                        // The predicate captures listnum, but Find runs it immediately, so it
                        // compares against the current entry.
                        System.Predicate<int> predicate = (int id) =>
                        {
                            return id == this.listCollectionParam[listnum].UnitID;
                        };

                        // List.Find returns default(int), which is 0, when no collected id
                        // matches, so the equality check below decides whether the slot shows the
                        // unit.
                        int test = GameManager.Instance.GameData.collectionList.Find(predicate);

                        if ( test == this.listCollectionParam[listnum].UnitID)
                        {
                            // Only collected units get an icon and a long-press handler;
                            // uncollected slots keep the prefab's look.
                            child.GetComponent<CollectionListButton>().SetSelectButton(this, this.listCollectionParam[listnum].UnitID);
                            child.GetComponent<Image>().sprite = GameManager.Instance.UnitIconImageMaster.GetImage(listCollectionParam[listnum].UnitID);
                        } 

                        // The index advances for collected and uncollected entries alike, so each
                        // released unit takes exactly one slot.
                        listnum += 1;
                    }
                    else
                    {
                        // 消す
                        child.gameObject.SetActive(false);
                    }
                }
            }
        }

        // 図鑑データのコールバック
        public void CallbackCollectionGet(NwSCWebRequestBase req)
        {
            //ローディング終了
            Circle.Common.PopupManager.ShowNowLoading(false);

            //エラーかどうかを確認
            if (Circle.Common.SCWeb.NetworkSCWebError.NoError != req.ErrorCode)
            {
                // On error only a popup is shown, and the list is not built.
                Circle.Common.PopupManager.Instance.ShowPopup("エラー", req.ErrorMessage, Circle.Common.PopupMode.CloseCloseIcon,
                    (result) =>
                    {
                        SoundManager.Instance.Play("se_cancel_01");
                        return;
                    });




            } else
            {

                // SetListParam must run first, because SetList reads the list it fills.
                SetListParam();
                SetList();
            }

              
        }

        // collectionunitリストタップしたら
        public void OpenUnitDetail(int list_id, Action<int> onClosed)
        {

            // Builds a display-only unit at its master max reinforce count and the max level for
            // its rarity, rather than from any owned copy.
            Circle.Data.UserUnitList userUnitList = new Circle.Data.UserUnitList();
            userUnitList.id = list_id;
            userUnitList.reinforceCount = GameManager.Instance.UnitMaster.GetUnit(list_id).ReinforceMax;
            userUnitList.unitLevelMax = GameManager.Instance.UnitMaster.GetMaxLevel((int)GameManager.Instance.UnitMaster.GetUnit(list_id).Rarity);
            userUnitList.unitLevel = userUnitList.unitLevelMax;
            // The exp fields are the power-up costs from level 1 to the shown level and to one
            // level above it.
            userUnitList.currentExp = GameManager.Instance.UnitMaster.GetPowerUpCost(1, userUnitList.unitLevel, (int)GameManager.Instance.UnitMaster.GetUnit(list_id).Rarity);
            userUnitList.nextExp = GameManager.Instance.UnitMaster.GetPowerUpCost(1, userUnitList.unitLevel + 1, (int)GameManager.Instance.UnitMaster.GetUnit(list_id).Rarity);

            userUnitList.power = GameManager.Instance.UnitMaster.GetPower(list_id, userUnitList.unitLevel, userUnitList.reinforceCount);
            userUnitList.life = GameManager.Instance.UnitMaster.GetLife(list_id, userUnitList.unitLevel, userUnitList.reinforceCount);

            var unit_detail = objUnitDetail.GetComponent<UnitDetail>();
            // onClosed is handed to the detail view; CollectionListButton uses it to re-enable
            // scrolling.
            unit_detail.SetCallbackClose(onClosed);

            unit_detail.SetUnitDetail(userUnitList, false, "se_popup_02");

            // Pushed after the detail opens, on top of the CollectionTop mode pushed in Start.
            BackButtonManager.Push(BackButtonManager.BackMode.CollectionDetail);
        }

        public void ButtonTown()
        {
            SoundManager.Instance.Play("se_link");

            // The front panel starts clear and fades to 1.0 over 0.25 seconds linearly; the Town
            // scene loads only in OnComplete.
            SequenceManager.Instance.frontPanel.GetComponent<Image>().color = Color.clear;
            SequenceManager.Instance.Fade(1.0f, 0.25f).OnComplete(() =>
            {
                SequenceManager.Instance.ChangeScene(SequenceManager.Scene.Town);
            }).SetEase(Ease.Linear);

            // The back mode is popped immediately, before the fade finishes.
            BackButtonManager.Pop();
        }

        // Use this for initialization
        void Start()
        {
            // ローディングON
            Circle.Common.PopupManager.ShowNowLoading(true);

            // The result arrives in CallbackCollectionGet, which hides the loading indicator.
            Circle.Common.SCWeb.NetworkSCWebManager.Instance.CollectionGet(CallbackCollectionGet);

            // The front panel is set black and fades to 0 over 0.25 seconds while the request is
            // pending.
            SequenceManager.Instance.frontPanel.GetComponent<Image>().color = Color.black;
            SequenceManager.Instance.Fade(0.0f, 0.25f).SetEase(Ease.Linear);

            BackButtonManager.Push(BackButtonManager.BackMode.CollectionTop);
        }
    }
}
