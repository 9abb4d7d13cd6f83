/*
 * Shows a per-screen tutorial popup once: a character with a speech bubble steps through lines of
 * text, and then the popup closes. SetTutorialForScenes blocks the back key and reads the saved
 * seen-flags. For an unseen tutorial it builds the data, marks the tutorial as seen, saves, and
 * shows the first line. For a seen one it goes straight to OnCompleteTutor. OnClickNextButton
 * moves through the lines, and after the last one EndAimation slides the character away before
 * OnCompleteTutor restores the back key, hides the panel and runs the callback. itemData,
 * timeIndex and onCloseTutorial carry the state between these calls.
 */
using TMPro;
using UnityEngine;
using DG.Tweening;

namespace Circle.Common
{
    /// <summary>
    /// チュートリアルシーン毎POPUP表示
    /// </summary>
    public class TutorialForScenes : MonoBehaviour
    {
        [SerializeField]
        private GameObject charaGo;         //キャラ
        [SerializeField]
        private GameObject contentItem;     //チュートリアル内容
        /// <summary>
        /// Position in the current conversation, used to index both itemData.words and
        /// itemData.imageId.
        /// </summary>
        private int timeIndex;     // 会話固定
        /// <summary>
        /// Kept so OnCompleteTutor can run it on both paths, whether the tutorial was shown or
        /// skipped as already seen.
        /// </summary>
        private System.Action onCloseTutorial;	                	// チュートリアル戻る時

        /// <summary>
        /// Local X targets for the exit slide: -700 is used when itemData.dir is 0, and +700
        /// otherwise.
        /// </summary>
        private float animalLeftFrom = -700.0f;
        private float animalRightFrom = 700.0f;

        private float popupTime = 0.2f;     // 基本のアニメーションの時間

        /// <summary>
        /// Struct copy of one dictionary entry. Its imageId must have at least as many elements as
        /// words has lines, because each line index reads both arrays.
        /// </summary>
        private TutorialForScenesData.TutorialItem itemData = new TutorialForScenesData.TutorialItem();

        /// <summary>
        /// tutorID is 1-based and is both the dictionary key and the save slot (tutorID-1). An ID
        /// outside 1..10 throws, either on the array index or on the dictionary lookup.
        /// </summary>
        public void SetTutorialForScenes(int tutorID, System.Action onFinish = null)
        {
            //Backキー遮断
            BackButtonManager.EnablePush(false);

            //チュートリアル表示
            gameObject.SetActive(true);
            //情報表示を打ち消し
            contentItem.SetActive(false);
            //プレイヤー情報を打ち消し
            charaGo.SetActive(false);
            //Tutorialが終わった後、実行されるメソッド
            onCloseTutorial = onFinish;

            UserSaveData saveData = UserDataLoader.SaveData;

            // A null array means nothing has been saved yet, so the tutorial is shown. Otherwise
            // slot tutorID-1 decides: for example, tutorID 4 reads element 3, and 0 means not yet
            // seen.
            if (saveData.TutorialForScenes == null ||
                (saveData.TutorialForScenes != null && saveData.TutorialForScenes[tutorID-1] == 0))
            {
                // A fresh dictionary is assigned first because InitTutorialData uses Add, which
                // throws on a repeated key if entries from an earlier call were still present.
                gameObject.GetComponent<TutorialForScenesData>().TutorialDataList = new System.Collections.Generic.Dictionary<int, TutorialForScenesData.TutorialItem>();
                gameObject.GetComponent<TutorialForScenesData>().InitTutorialData();
                var baseData = gameObject.GetComponent<TutorialForScenesData>().TutorialDataList;

                itemData = baseData[tutorID];

                if (saveData.TutorialForScenes == null) {
                    // Ten slots, one per tutorial ID from 1 to 10.
                    saveData.TutorialForScenes = new int[10];
                }
                // The flag is set and saved before the popup plays, so the tutorial is treated as
                // seen even if the conversation is interrupted.
                saveData.TutorialForScenes[itemData.tutorialId - 1] = 1;
                
                UserDataLoader.Save(saveData);

                // contentItem は上で非表示にしたので、非表示の子も探す
                contentItem.GetComponentInChildren<TextMeshProUGUI>(true).text = string.Empty;
                charaGo.SetActive(true);
                // Start from the first line. StartAimation shows words[0] with face imageId[0].
                timeIndex = 0;
                StartAimation();
            }
            else {
                // Already seen: completion still runs, so the back key is re-enabled and onFinish
                // is called with no popup shown.
                OnCompleteTutor();
            }
        }
        /// <summary>
        /// 次押しボタン
        /// </summary>
        public void OnClickNextButton()
        {
            // チュートリアルボタンSE押し音再生する。
            SoundManager.Instance.Play("se_scenario_02");

            // Example with two lines: the first click gives timeIndex 1, which is less than 2, so
            // the second line is shown. The next click gives 2, which ends the tutorial.
            timeIndex += 1;
            if (timeIndex < itemData.words.Count)
            {
                // The face component is optional on the character. Without it, only the text
                // changes.
                if (charaGo.GetComponent<MascotCharaFaceChange>() != null) {
                    charaGo.GetComponent<MascotCharaFaceChange>().ChangeMascotCharaFace(itemData.imageId[timeIndex]);
                }                
                contentItem.GetComponentInChildren<TextMeshProUGUI>().text = itemData.words[timeIndex];
            }
            else
            {
                EndAimation();
            }
        }

        /// <summary>
        /// アニメーション処理開始
        /// </summary>
        private void StartAimation()
        {
            //単語吹き出し表示
            contentItem.SetActive(true);
            contentItem.GetComponentInChildren<TextMeshProUGUI>().text = itemData.words[timeIndex];

            // 表情設定
            if (charaGo.GetComponent<MascotCharaFaceChange>() != null) {
                charaGo.GetComponent<MascotCharaFaceChange>().ChangeMascotCharaFace(itemData.imageId[timeIndex]);
            }                

            // The Animator is optional. CharaDir receives dir (0 or 1 in the data) for the
            // animator to use.
            if (gameObject.GetComponent<Animator>() != null)
            {
                //アニメーション有効
                gameObject.GetComponent<Animator>().enabled = true;
                //キャラ位置用パラメータ―
                gameObject.GetComponent<Animator>().SetInteger("CharaDir", itemData.dir);
            }
        }

        /// <summary>
        /// アニメーション処理終了
        /// </summary>
        private void EndAimation()
        {
            //単語吹き出し表示を打ち消し
            contentItem.SetActive(false);
            // The Animator is switched off before the DOTween slide moves the character.
            if (gameObject.GetComponent<Animator>() != null)
            {
                //アニメーション無効
                gameObject.GetComponent<Animator>().enabled = false;
            }

            // For example, with dir 0 the character moves to local X -700 over 0.2 seconds. Any
            // other dir moves it to +700.
            if (itemData.dir == 0)
            {
                charaGo.transform.DOLocalMoveX(animalLeftFrom, popupTime).OnComplete(() =>
                {
                    // Completion waits for the tween to finish, so the panel is hidden only after
                    // the slide.
                    OnCompleteTutor();
                });
            }
            else
            {
                charaGo.transform.DOLocalMoveX(animalRightFrom, popupTime).OnComplete(() =>
                {
                    OnCompleteTutor();
                });
            }
        }

        /// <summary>
        /// チュートリアル終了処理
        /// </summary>
        private void OnCompleteTutor()
        {
            //Backキー使用可
            BackButtonManager.EnablePop();

            //Pop settings
            gameObject.SetActive(false);
            // onFinish is optional and may be null.
            if (onCloseTutorial != null)
            {
                onCloseTutorial();
            }
        }
    }
}
