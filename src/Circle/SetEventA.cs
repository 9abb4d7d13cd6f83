/*
 * Drives an event map screen: event points, the next score reward, a downloaded top banner, the
 * player's avatar over chapter backgrounds, and a row of stage panels for the chapter's quests.
 * SetDetail is the entry point: it reads the chapter from GameManager's GameData, fills points and
 * reward info, starts the banner coroutine, recreates the avatar, sets backgrounds and ends with
 * SetStageInfo. SetStageInfo lays panels out high or low by stage parity; when a previously
 * cleared stage number is stored, it shows that stage in slot 0 and plays MoveNextStage's scroll
 * animation, then resets the stored number to -1. Two buttons open popups that block input through
 * touchBlockPanel until each popup's close callback restores it. Banner textures are kept in a
 * static cache shared by every instance until ClearCache.
 */
using UnityEngine;
using Circle;
using Circle.Data;
using Circle.Common.SCWeb;
using System.Collections;
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine.UI;
using TMPro;
using Logic.Util;

namespace Circle
{
    public class SetEventA : MonoBehaviour
    {
        /// <summary>
        /// Limit used for the goal marker: a chapter with at most this many quests gets a goal
        /// panel, a longer one gets none from this class.
        /// </summary>
        const int QuestNumMax = 10;
        /// <summary>
        /// Keyed by banner URL and static, so textures survive this component being destroyed and
        /// are reused by later instances.
        /// </summary>
        static Dictionary<string, Texture2D> cache = new Dictionary<string, Texture2D>();
        /// <summary>
        /// Only removes the dictionary entries; it does not call Destroy on the cached textures.
        /// </summary>
        public static void ClearCache()
        {
            cache.Clear();
        }

        public Image eventBanner;
        public TextMeshProUGUI eventPoint;//ポイント
        public GameObject touchBlockPanel;//操作不能用画像
        public GameObject rewardPopupButton;//報酬一覧開閉ボタン
        public GameObject rewardPopupPrefab;//報酬一覧ポップアッププレハブ
        public GameObject exchangePopupButton;//ポイント交換所開閉ボタン
        public GameObject exchangePopupPrefab;//ポイント交換所ポップアッププレハブ
        public GameObject rewardPrefab;//報酬アイコンプレハブ
        public RewardIcon nextPointReward;//次ポイント報酬
        public TextMeshProUGUI nextPointNum;//次ポイント報酬との差
        public Vector3 boardOffset;//奇数ステージのオフセット
        public TextMeshProUGUI nextPointRewardName;//次ポイント報酬名
        public GameObject farBG;//遠景背景
        public GameObject mainBG;//近景背景
        public GameObject nearBG;//最前景背景
        public GameObject topBG;
        public GameObject bottomBG;
        /// <summary>
        /// The stage arrays are used in parallel by slot index; slot 0 holds the previously cleared
        /// stage, and slot k (k &gt;= 1) shows list.quest[k-1].
        /// </summary>
        public GameObject[] stagePanels;//ステージ背景
        public TextMeshProUGUI[] stageNums;//ステージ番号
        public GameObject[] stageLeftArrows;//ステージ左向き矢印
        public GameObject[] stageRightArrows;//ステージ右向き矢印
        public RewardIcon[] stageRewardIcons;//ステージ報酬アイコン
        /// <summary>
        /// Indexed by quest count minus one in SetStageInfo, e.g. 7 quests activate
        /// stageGoalPanels[6].
        /// </summary>
        public GameObject[] stageGoalPanels;//ステージゴールパネル(クエスト数-1のインデックスにのみ表示)
        public GameObject avatarParent;//アバター
        public GameObject mascotParent;//マスコット用
        /// <summary>
        /// Both instances are kept so that later calls destroy the previous avatar or mascot before
        /// creating a new one instead of stacking copies.
        /// </summary>
        GameObject avatarObj = null;
        GameObject mascotObj = null;
        [SerializeField]
        Vector3 mascotOffset = Vector3.zero;

        /// <summary>
        /// Chapter 0 returns at once and leaves the screen as it was. The chapter is looked up by
        /// its number as a string, and quest only chooses which QuestDetail supplies the background
        /// id.
        /// </summary>
        public void SetDetail(int chapter, int quest)
        {
            if(chapter == 0) { return; }
            var list = GameManager.Instance.GameData.eventAChapterList[chapter.ToString()];
            var detail = GetQuestDetail(list, quest);

            //
            //ポイント
            //
            SetEventPoint();

            //
            //報酬一覧に使う
            //
            SetRewardInfo();

            //
            //ポイント交換所に使う
            //
            string milestoneId = string.Empty;
            // The first exchange item's currency id is treated as the event point currency, here
            // for the button label and in SetEventPoint for the balance.
            if (GameManager.Instance.GameData.eventAExchangeList.Count > 0)
            {
                milestoneId = GameManager.Instance.GameData.eventAExchangeList[0].payable.gameMoney.id;
                exchangePopupButton.GetComponentInChildren<TextMeshProUGUI>().text = GameData.GetGameMoney(milestoneId).name + "pt交換所";
            }
            else
            {
                Debug.LogError("ポイント交換所の商品情報がありません");
                exchangePopupButton.GetComponentInChildren<TextMeshProUGUI>().text = "イベントpt交換所";
            }

            //
            //上部バナー
            //
            string topImagePath = string.Empty;
            // The first banner of type 1 wins; any later type-1 banners are ignored.
            foreach (var banner in list.eventBannerList)
            {
                if (banner.type == 1)
                {
                    topImagePath = banner.imageUrl;
                    break;
                }
             }
            // With no URL the download is skipped and eventBanner keeps whatever sprite it already
            // had.
            if (topImagePath != string.Empty)
            {
                StartCoroutine(DownloadBanner(topImagePath));
            }
            else
            {
                Debug.LogWarning("イベントバナーのURLが見つかりません");
            }

            //
            //アバター,背景
            //
            if (avatarObj != null)
            {
                Destroy(avatarObj);
                avatarObj = null;
            }
            avatarObj = GameManager.Instance.GetComponent<AvatarManager>().CreateAvatar(avatarParent, GameManager.Instance.GameData.myAvatarData.parts, false);
            avatarObj.transform.localPosition = Vector3.zero;
            // The negative x scale mirrors the avatar horizontally at half size.
            avatarObj.transform.localScale = new Vector3(-0.5f, 0.5f, 0.5f);
            avatarObj.GetComponent<AvatarController>().SetSortingLayer(avatarObj, "Default", 12);
            // bgId is treated as 1-based: bgId 3 reads dungeon background index 2, whose three
            // sprites fill the far, main and near layers in that order.
            var bgImages = GameManager.Instance.BgImageMaster.GetDungeonBg(detail.bgId - 1);
            farBG.GetComponent<UnityEngine.UI.Image>().sprite = bgImages[0];
            mainBG.GetComponent<UnityEngine.UI.Image>().sprite = bgImages[1];
            nearBG.GetComponent<UnityEngine.UI.Image>().sprite = bgImages[2];

            // Runs last because it positions avatarParent, which must exist with its avatar before
            // the scroll animation's walk callbacks fire.
            SetStageInfo(list);

        }

        /// <summary>
        /// Formats with thousands separators, e.g. 12345 becomes "12,345". Also called when the
        /// exchange popup closes, so the balance reflects spent points.
        /// </summary>
        public void SetEventPoint()
        {
            if (GameManager.Instance.GameData.eventAExchangeList.Count > 0)
            {
                var milestoneId = GameManager.Instance.GameData.eventAExchangeList[0].payable.gameMoney.id;
                eventPoint.text = String.Format("{0:#,##0}", GameData.GetGameMoney(milestoneId).currentValue);
            }
            else
            {
                Debug.LogError("ポイント交換所の商品情報がありません");
                eventPoint.text = "0";
            }
        }

        public void SetRewardInfo()
        {
            //現在のイベントA/B用のスコアを取得
            int totalScore = GameManager.Instance.GameData.enableRankingList[2].totalScore;
            ScoreReward nextReward = null;

            //次の報酬を探す
            foreach (var scoreReward in GameManager.Instance.GameData.eventAScoreRewardList)
            {
                if (totalScore >= scoreReward.score)
                {
                    continue;
                }
                else
                {
                    nextReward = scoreReward;
                    break;
                }
            }

            // Null both when the reward list is empty and when every threshold has been reached.
            if(nextReward == null)
            {
                //全ての報酬を獲得済み
                nextPointReward.InitRewardIcon(null, false, null, null, null, true, false);
                nextPointRewardName.gameObject.SetActive(true);
                nextPointRewardName.text = "全て獲得済";
                nextPointNum.text = string.Empty;
                return;
            }
            else
            {
                nextPointReward.gameObject.SetActive(true);
                nextPointRewardName.gameObject.SetActive(true);
                // Only the first reward of the tier is shown as an icon; the name gets "etc." when
                // the tier has more than one reward.
                nextPointReward.InitRewardIcon(nextReward.rewards[0], true, null, null, null, true, false);
                nextPointRewardName.text = RewardIcon.GetName(nextReward.rewards[0]) + (nextReward.rewards.Count > 1 ? "etc." : string.Empty);
                // The remaining points are formatted with separators, e.g. 1234567 becomes
                // "1,234,567".
                nextPointNum.text = String.Format("←この報酬まであと{0:#,###,##0}Pt!!", (nextReward.score - totalScore));
            }


        }

        public void SetStageInfo(ChapterList list)
        {
            // The scroll-in layout is used only when a previous stage number is stored and the
            // chapter's first quest is not quest 1; otherwise the static layout below applies.
            if (GameManager.Instance.GameData.eventAPreStageNo != -1
            && list.quest[0].questNo != 1)
            {
                //ステージ奇数偶数の配置
                for (int stageIndex = 0; stageIndex < stagePanels.Length; stageIndex++)
                {
                    // Slot k stands for stage eventAPreStageNo + k: even stages sit low (panel y
                    // -50, icon y 10, left arrow), odd stages high (panel y 30, icon y 90, right
                    // arrow). With stored stage 4, slot 0 is low and slot 1 high.
                    if ((GameManager.Instance.GameData.eventAPreStageNo + stageIndex) % 2 == 0)
                    {
                        stagePanels[stageIndex].transform.localPosition = new Vector3(stagePanels[stageIndex].transform.localPosition.x, -50, stagePanels[stageIndex].transform.localPosition.z);
                        stageRewardIcons[stageIndex].transform.localPosition = new Vector3(stageRewardIcons[stageIndex].transform.localPosition.x, 10, stageRewardIcons[stageIndex].transform.localPosition.z);
                        SetLeftArrows(stageIndex);
                    }
                    else
                    {
                        stagePanels[stageIndex].transform.localPosition = new Vector3(stagePanels[stageIndex].transform.localPosition.x, 30, stagePanels[stageIndex].transform.localPosition.z);
                        stageRewardIcons[stageIndex].transform.localPosition = new Vector3(stageRewardIcons[stageIndex].transform.localPosition.x, 90, stageRewardIcons[stageIndex].transform.localPosition.z);
                        SetRightArrows(stageIndex);
                    }
                }

                //先頭にすでにクリアしたステージを表示する
                stagePanels[0].SetActive(true);
                // The cleared stage in slot 0 shows only its panel and number, never a reward
                // icon.
                stageRewardIcons[0].gameObject.SetActive(false);
                stageNums[0].text = "STAGE " + GameManager.Instance.GameData.eventAPreStageNo;
                // The avatar starts at the cleared stage's height (even -40, odd 40) so
                // MoveNextStage can walk it to the opposite height of the next stage.
                if (GameManager.Instance.GameData.eventAPreStageNo % 2== 0)
                {
                    avatarParent.transform.localPosition = new Vector3(avatarParent.transform.localPosition.x, -40, avatarParent.transform.localPosition.z);
                }
                else
                {
                    avatarParent.transform.localPosition = new Vector3(avatarParent.transform.localPosition.x, 40, avatarParent.transform.localPosition.z);

                }
                // MoveNextStage reads the avatar y set just above to choose its direction.
                MoveNextStage();
            }
            else
            {
                // Static layout: slot 0 is hidden and blanked, and slot k stands for
                // quest[0].questNo + k - 1.
                stagePanels[0].SetActive(false);
                stageRewardIcons[0].gameObject.SetActive(false);
                stageNums[0].text = String.Empty;
                // The avatar stands at the first quest's height: even -40, odd 40.
                if(list.quest[0].questNo % 2 == 0)
                {
                    avatarParent.transform.localPosition = new Vector3(avatarParent.transform.localPosition.x, -40, avatarParent.transform.localPosition.z);
                }
                else
                {
                    avatarParent.transform.localPosition = new Vector3(avatarParent.transform.localPosition.x, 40, avatarParent.transform.localPosition.z);
                }
                //必要な分のステージを表示する
                for (int stageIndex = 1; stageIndex < stagePanels.Length; stageIndex++)
                {
                    // Same parity rule as above shifted by one slot; with first questNo 1, slot 1
                    // is high and slot 2 low.
                    if ((list.quest[0].questNo + (stageIndex-1)) % 2 == 0)
                    {
                        stagePanels[stageIndex].transform.localPosition = new Vector3(stagePanels[stageIndex].transform.localPosition.x, -50, stagePanels[stageIndex].transform.localPosition.z);
                        stageRewardIcons[stageIndex].transform.localPosition = new Vector3(stageRewardIcons[stageIndex].transform.localPosition.x, 10, stageRewardIcons[stageIndex].transform.localPosition.z);
                        SetLeftArrows(stageIndex);
                    }
                    else
                    {
                        stagePanels[stageIndex].transform.localPosition = new Vector3(stagePanels[stageIndex].transform.localPosition.x, 30, stagePanels[stageIndex].transform.localPosition.z);
                        stageRewardIcons[stageIndex].transform.localPosition = new Vector3(stageRewardIcons[stageIndex].transform.localPosition.x, 90, stageRewardIcons[stageIndex].transform.localPosition.z);
                        SetRightArrows(stageIndex);
                    }
                }

            }
            // Clearing the stored stage makes the slot-0 display and scroll animation happen only
            // on the first layout after the value is set.
            GameManager.Instance.GameData.eventAPreStageNo = -1;

            //一番上手前のマスコット
            if(mascotObj != null)
            {
                // Remove the previous mascot before deciding again whether one is needed.
                Destroy(mascotObj);
                mascotObj =  null;
            }

            for (int stageIndex = 1; stageIndex < stagePanels.Length; stageIndex++)
            {
                // Slots beyond the quest count are hidden and blanked; quests beyond the last slot
                // are not shown.
                if(stageIndex < (list.quest.Count + 1))
                {
                    stagePanels[stageIndex].SetActive(true);
                    stageRewardIcons[stageIndex].gameObject.SetActive(true);
                    var gettable = list.quest[stageIndex-1].gettable;
                    // A gettable of type 0 is treated as no reward, so the icon is initialised
                    // with null.
                    stageRewardIcons[stageIndex].InitRewardIcon((gettable.type != 0)? gettable:null, false, null, null, null, false, true);
                    stageNums[stageIndex].text = "STAGE " + (list.quest[stageIndex-1].questNo);

                    //手前のステージのにマスコット配置
                    if (mascotObj == null && list.quest[stageIndex-1].onMapNpcId == 1)
                    {
                        // The mascot is created only for slots 1 to 4, so a match in slot 5 or
                        // later shows no mascot.
                        if (stageIndex < 5)
                        {
                            mascotObj = GameManager.Instance.GetComponent<AvatarManager>().CreateAvatarMascot(mascotParent, 0, false);
                            mascotObj.GetComponent<AvatarController>().SetSortingLayer(mascotObj, "Default", 11);
                            mascotObj.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
                            mascotObj.transform.localPosition = stagePanels[stageIndex].transform.localPosition + mascotOffset;
                        }
                    }

                    //未開放(来たばかり時)のアイコンを半透明にする
                    if (stageIndex > 1)
                    {
                        stagePanels[stageIndex].GetComponent<Image>().color = new Color(1, 1, 1, 0.5f);
                        Color orgColor = stageNums[stageIndex].color;
                        stageNums[stageIndex].color =  new Color(orgColor.r, orgColor.g, orgColor.b, 0.5f);
                    }
                }
                else
                {
                    stagePanels[stageIndex].SetActive(false);
                    stageRewardIcons[stageIndex].gameObject.SetActive(false);
                    stageNums[stageIndex].text = String.Empty;
                }
            }
            

            //次のステージが10話以下ならば、ゴールマークを表示する
            if(list.quest.Count <= QuestNumMax)
            {
                // With 0 quests this would index -1, so the chapter is expected to hold at least
                // one quest.
                stageGoalPanels[list.quest.Count - 1].SetActive(true);
            }


        }


        /// <summary>
        /// Scrolls the row by one stage: panel, icon and mascot parents jump 110 right at once,
        /// then after a 1-second pause tween 110 left over 0.75 seconds, ending where they started
        /// while the backgrounds move left with parallax.
        /// </summary>
        public void MoveNextStage()
        {

            //移動時間
            float moveTime = 0.75f;
            //移動距離Xとする
            float moveDistanceX = 110;
            Sequence seq = DOTween.Sequence();

            // These instant shifts come before the tweens read localPosition, so each tween target
            // (current x minus 110) equals the original x.
            stagePanels[0].transform.parent.localPosition = stagePanels[0].transform.parent.localPosition + new Vector3(moveDistanceX, 0, 0);
            stageRewardIcons[0].transform.parent.localPosition = stageRewardIcons[0].transform.parent.localPosition + new Vector3(moveDistanceX, 0, 0);
            mascotParent.transform.localPosition = mascotParent.transform.localPosition + new Vector3(moveDistanceX, 0, 0);

            seq.AppendInterval(1);
            // Backgrounds get no instant shift, so they end left of where they began: far by 77,
            // main by 110, near by 231 (factors 0.7, 1 and 2.1).
            seq.Append(farBG.transform.DOLocalMoveX(farBG.transform.localPosition.x - moveDistanceX * 0.7f, moveTime).SetEase(Ease.Linear));
            seq.Join(mainBG.transform.DOLocalMoveX(mainBG.transform.localPosition.x - moveDistanceX, moveTime).SetEase(Ease.Linear));
            seq.Join(nearBG.transform.DOLocalMoveX(nearBG.transform.localPosition.x - moveDistanceX * 2.1f, moveTime).SetEase(Ease.Linear));
            seq.Join(stagePanels[0].transform.parent.DOLocalMoveX(stagePanels[0].transform.parent.localPosition.x - moveDistanceX , moveTime).SetEase(Ease.Linear));
            seq.Join(stageRewardIcons[0].transform.parent.DOLocalMoveX(stageRewardIcons[0].transform.parent.localPosition.x - moveDistanceX, moveTime).SetEase(Ease.Linear));
            seq.Join(mascotParent.transform.DOLocalMoveX(mascotParent.transform.localPosition.x - moveDistanceX, moveTime).SetEase(Ease.Linear));
            // A positive y means the avatar stands high (odd stage) and walks down to -40;
            // otherwise it walks up to 40. The walk animation starts with the tween and returns to
            // Normal when it completes.
            if(avatarParent.transform.localPosition.y > 0)
            {
                seq.Join(
                    avatarParent.transform.DOLocalMoveY(-40, moveTime).SetEase(Ease.Linear)
                    .OnStart(() => avatarObj.GetComponent<AvatarController>().SetBodyAnimation("Walk")).OnComplete(() => avatarObj.GetComponent<AvatarController>().SetBodyAnimation("Normal"))
                );
            }
            else
            {
                seq.Join(
                    avatarParent.transform.DOLocalMoveY(40, moveTime).SetEase(Ease.Linear)
                    .OnStart(() => avatarObj.GetComponent<AvatarController>().SetBodyAnimation("Walk")).OnComplete(() => avatarObj.GetComponent<AvatarController>().SetBodyAnimation("Normal"))
                );
            }

            seq.Play();
        }

        /// <summary>
        /// The popup is parented beside touchBlockPanel, which turns 50% black and takes raycasts
        /// to block input behind it, and the button is disabled so it cannot open a second popup.
        /// </summary>
        public void OnOpenRewards()
        {
            Transform popup = Instantiate(rewardPopupPrefab).transform;
            popup.SetParent(touchBlockPanel.transform.parent);

            touchBlockPanel.GetComponent<Image>().color = new Color(0, 0, 0, 0.5f);
            touchBlockPanel.GetComponent<Image>().raycastTarget = true;
            rewardPopupButton.GetComponent<Button>().interactable = false;

            // The callback passed to SetRewards undoes the overlay and re-enables the button.
            popup.GetComponent<EventARewards>().SetRewards(
                () =>
                {
                    touchBlockPanel.GetComponent<Image>().color = new Color(0, 0, 0, 0.0f);
                    touchBlockPanel.GetComponent<Image>().raycastTarget = false;
                    rewardPopupButton.GetComponent<Button>().interactable = true;
                });
            // Last sibling draws the popup above the overlay; scale and position are reset because
            // SetParent keeps the world transform.
            popup.SetAsLastSibling();
            popup.localScale = Vector3.one;
            popup.localPosition = Vector3.zero;
        }

        public void OnOpenExchangePopup()
        {
            Transform popup = Instantiate(exchangePopupPrefab).transform;
            popup.SetParent(touchBlockPanel.transform.parent);
            popup.SetAsLastSibling();
            popup.localScale = Vector3.one;
            // Parked at local (2000, 2000); this method never moves it back.
            popup.localPosition = new Vector3(2000, 2000);

            touchBlockPanel.GetComponent<Image>().color = new Color(0, 0, 0, 0.5f);
            touchBlockPanel.GetComponent<Image>().raycastTarget = true;
            exchangePopupButton.GetComponent<Button>().interactable = false;
            // The popup is filled only inside the shop refresh callback, so its items come after
            // the refresh; until then input stays blocked.
            NetworkSCWebManager.Instance.ShopRefresh((lastReq) =>
            {
                popup.GetComponent<EventPointExchange>().SetExchangeItem(
                    () =>
                    {
                        touchBlockPanel.GetComponent<Image>().color = new Color(0, 0, 0, 0.0f);
                        touchBlockPanel.GetComponent<Image>().raycastTarget = false;
                        exchangePopupButton.GetComponent<Button>().interactable = true;
                        // Points are re-read on close because exchanges can spend them.
                        SetEventPoint();
                    });
            });
        }

        /// <summary>
        /// Linear search by questNo; if none matches, logs an error and falls back to the chapter's
        /// first quest.
        /// </summary>
        private QuestDetail GetQuestDetail(ChapterList chapter, int questNo)
        {
            foreach (QuestDetail questDetail in chapter.quest)
            {
                if (questDetail.questNo == questNo)
                {
                    return questDetail;
                }
            }
            Debug.LogError(String.Format("ChapterID:{0} questNo:{1}のクエストが見つかりません\n0番目のquestDetailを返します", chapter.mstChapterId, questNo));
            return chapter.quest[0];
        }

        /// <summary>
        /// Exactly one arrow of the slot is left active; an index outside either array is ignored
        /// without error.
        /// </summary>
        private void SetLeftArrows(int index)
        {
            if (index < 0 || index >= stageLeftArrows.Length || index >= stageRightArrows.Length)
            {
                return;
            }
            stageLeftArrows[index].SetActive(true);
            stageRightArrows[index].SetActive(false);
        }

        private void SetRightArrows(int index)
        {
            if (index < 0 || index >= stageLeftArrows.Length || index >= stageRightArrows.Length)
            {
                return;
            }
            stageLeftArrows[index].SetActive(false);
            stageRightArrows[index].SetActive(true);
        }

        /// <summary>
        /// A cached texture is used without a request. Otherwise the URL is fetched with a
        /// 10-second wait and, on success, copied into a new ARGB32 texture without mipmaps and
        /// cached; failures are not cached, so a later call tries again.
        /// </summary>
        IEnumerator DownloadBanner(string url)
        {
            Texture2D tex = null;
            if (cache.ContainsKey(url))
            {
                tex = cache[url];
            }
            else
            {
                using (WWW www = new WWW(url))
                {
                    yield return www.WaitForCompletion(10f);
                    if (string.IsNullOrEmpty(www.error) && www.isDone)
                    {
                        tex = new Texture2D(www.texture.width, www.texture.height, TextureFormat.ARGB32, false);
                        www.LoadImageIntoTexture(tex);
                        cache[url] = tex;
                    }
                }
            }

            if (tex != null)
            {
                // The sprite covers the whole texture with a centre pivot; setting the colour to
                // white shows it at full colour and opacity.
                eventBanner.sprite = Sprite.Create(tex, new Rect(0f, 0f, tex.width, tex.height), Vector2.one * 0.5f);
                eventBanner.color = Color.white;
            }
            else
            {
                Debug.LogWarning("イベントバナー画像がサーバー上にありません。");
            }
        }

        // Use this for initialization
        void Start()
        {

            // Loads the shared panel sprite through AssetBundleManager with "bg" and
            // "eventpanel_A" and applies it to both top and bottom images; on failure only an
            // error is logged and both keep their current look.
            AssetBundleManager abm = GameManager.Instance.GetComponent<AssetBundleManager>();
            Sprite loadSprite = abm.LoadAsset<Sprite>("bg", "eventpanel_A");
            if (loadSprite == null)
            {
                Debug.LogErrorFormat("load failed:{0}", "eventpanel_A");
            }
            else
            {
                topBG.GetComponent<Image>().sprite    = loadSprite;
                topBG.GetComponent<Image>().color     = Color.white;
                bottomBG.GetComponent<Image>().sprite = loadSprite;
                bottomBG.GetComponent<Image>().color  = Color.white;
            }
        }

    }
}
