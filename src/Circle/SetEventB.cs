/*
 * Fills an event quest detail panel: the first clear and completion rewards, three subquest texts
 * with medal icons, and a banner image fetched from a URL. SetDetail looks up the chapter and
 * quest, then starts the banner download as a coroutine. If the object is inactive, the coroutine
 * is kept in loadImageCallback and OnEnable starts it later. Downloaded textures go into a static
 * cache keyed by URL, which every instance shares, so each URL is downloaded only once.
 */
using Circle.Data;
using Logic.Util;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Circle
{
    public class SetEventB : MonoBehaviour
    {
        public Image eventBanner;

        public TextMeshProUGUI[] subquests = new TextMeshProUGUI[3];
        public Image[] subquestIcon = new Image[3];
        public TextMeshProUGUI clearReward, completeReward;
        public Sprite subquestEmpty, subquestMedal;

        public RewardIcon newFirstRewardIcon;
        public RewardIcon newSubquestRewardIcon;

        /// <summary>
        /// Holds the pending or running banner coroutine, and is reset to null once it ends.
        /// </summary>
        private IEnumerator loadImageCallback;

        /// <summary>
        /// Static, so it outlives any one panel; ClearCache is the only way to empty it.
        /// </summary>
        private static Dictionary<string, Texture2D> cache = new Dictionary<string, Texture2D>();
        private static void ClearCache()
        {
            cache.Clear();
        }
        public void SetDetail(int chapter,int quest)
        {
            // Chapter 0 leaves the panel as it was.
            if (chapter == 0)  return;
            // The chapter list is keyed by the chapter number as text, so chapter 2 reads key "2".
            ChapterList chapterList = GameManager.Instance.GameData.eventBChapterList[chapter.ToString()];
            QuestDetail questDetail = GetQuestDetail(chapterList, quest);

            // Only the first reward is shown; an empty list clears the icon and hides its label.
            if (questDetail.rewardList.Count > 0)
            {
                newFirstRewardIcon.InitRewardIcon(questDetail.rewardList[0], true);
                clearReward.gameObject.SetActive(true);
            }
            else
            {
                newFirstRewardIcon.InitRewardIcon(null, false);
                clearReward.gameObject.SetActive(false);
            }
             
            if (questDetail.submissionRewardList.Count > 0)
            {
                newSubquestRewardIcon.InitRewardIcon(questDetail.submissionRewardList[0], true);
                completeReward.gameObject.SetActive(true);
            }
            else
            {
                newSubquestRewardIcon.InitRewardIcon(null, false);
                completeReward.gameObject.SetActive(false);
            }


            // サブクエストのテキスト設定
            for (int i = 0; i < 3; i++)
            {
                // The quest must have at least three submission entries, or indexing here throws.
                string subquestComment = GameManager.Instance.SubmissionMaster.GetSubmissionComment(questDetail.submission[i].submissionType);
                subquests[i].text = subquestComment;

                if (questDetail.submission[i].clearFlag == 1)
                {
                    subquestIcon[i].sprite = subquestMedal;
                }
                else
                {
                    subquestIcon[i].sprite = subquestEmpty;
                }
            }


            // バナー設定
            string imagePath = string.Empty;
            // The first banner of type 1 wins; if none matches, imagePath stays empty and only a
            // warning is logged.
            foreach (var ev in chapterList.eventBannerList)
            {
                if (ev.type == 1)
                {
                    imagePath = ev.imageUrl;
                    break;
                }
            }


            if (imagePath != string.Empty)
            {
                // A coroutine cannot run on an inactive object, so the iterator is stored for
                // OnEnable.
                if (gameObject.activeInHierarchy)
                {
                    // Stops an earlier download so an older banner cannot overwrite this one.
                    if (loadImageCallback != null)
                    {
                        StopCoroutine(loadImageCallback);
                    }
                    loadImageCallback = DownloadBanner(imagePath);
                    StartCoroutine(loadImageCallback);
                }
                else
                {
                    loadImageCallback = DownloadBanner(imagePath);
                }
            }
            else
            {
                Debug.LogWarning("イベントバナーのURLが見つかりません");
            }

        }

        // 引数のクエストナンバーからクエストデータを検索
        // サブクエストの情報はクエストにぶら下がっている
        QuestDetail GetQuestDetail(ChapterList chapter,int questNo)
        {
            foreach (var quest in chapter.quest)
            {
                if (quest.questNo == questNo)
                {
                    return quest;
                }
            }
            Debug.LogError(string.Format("ChapterID:{0} questNo:{1}のクエストが見つかりません\n0番目のquestDetailを返します", chapter.mstChapterId, questNo));
            // An empty quest list makes this index throw.
            return chapter.quest[0]; // 見つからない場合は0番目の情報を返す（エラー回避）
        }
        IEnumerator DownloadBanner(string url)
        {
            Texture2D tex = null;
            // On a cache hit there is no download, so the banner is set in the coroutine's first
            // step.
            if (cache.ContainsKey(url))
            {
                tex = cache[url];
            }
            else
            {
                using (WWW www = new WWW(url))
                {
                    yield return www.WaitForCompletion(10f, null);
                    // Only successful downloads are cached, so a failed URL is tried again on the
                    // next call.
                    if (string.IsNullOrEmpty(www.error) && www.isDone)
                    {
                        // Makes a new ARGB32 texture with no mipmaps, the same size as the
                        // downloaded image.
                        tex = new Texture2D(www.texture.width, www.texture.height, TextureFormat.ARGB32, false);
                        www.LoadImageIntoTexture(tex);
                        cache[url] = tex;
                    }

                }
            }
            if (tex!=null)
            {
                // バナーを設定

                eventBanner.sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
                // Resets the image tint to white so the sprite shows in its own colours.
                eventBanner.color = Color.white;

            }
            else
            {
                Debug.LogWarning("イベントバナー画像がサーバー上にありません。");
            }
            // Clearing this stops OnEnable from restarting a finished iterator.
            loadImageCallback = null;


        }
        private void OnEnable()
        {
            // Starts a download that was queued while the panel was inactive.
            if (loadImageCallback!=null)
            {
                StartCoroutine(loadImageCallback);
            }
        }
        // Use this for initialization
        void Start()
        {
        }

        // Update is called once per frame
        void Update()
        {
        }
    }
}
