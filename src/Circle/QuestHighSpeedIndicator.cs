/*
 * Shows a double-speed indicator and, in single-player, lets the player toggle a saved
 * double-speed flag that sets Time.timeScale. ToggleQuestHighSpeed flips the flag, sets timeScale
 * to 2 or 1, then refreshes the display. In other modes toggling does nothing, and the flag is
 * read from the host's game data.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace Circle {
    public class QuestHighSpeedIndicator : MonoBehaviour {
        public Image iconImage1;
        public Image labelImage1;
        public Image iconImage2;
        public Image labelImage2;

        /// <summary>
        /// Holds the looping fade on labelImage2. It is killed at the start of each refresh, so
        /// repeated refreshes never stack loops.
        /// </summary>
        Sequence sequence;

        void StartFadeInOut() {
            if (labelImage2 == null) {
                return;
            }

            sequence = DOTween.Sequence();
            // One cycle lasts 1.6 s: alpha falls to 0.2 over 0.8 s, then returns to 1 over 0.8 s,
            // repeating without end.
            sequence.Append(labelImage2.DOFade(0.2f, 0.8f));
            sequence.Append(labelImage2.DOFade(1.0f, 0.8f));
            sequence.SetLoops(-1, LoopType.Restart);
            sequence.Play();
        }

        void KillCurrentSequence() {
            if (sequence != null && sequence.IsActive()) {
                sequence.Kill();
            }
        }

        bool IsQuestHighSpeed() {
            if (GameManager.Instance.IsSingleplayMode()) {
                return UserDataLoader.SaveData.IsQuesthighSpeed;
            }
            return GameManager.Instance.GameData.isHostPlayerQuesthighSpeedFlag;
        }

        public void ToggleQuestHighSpeed() {
            if (GameManager.Instance.IsSingleplayMode()) {
                UserDataLoader.SaveData.IsQuesthighSpeed = !UserDataLoader.SaveData.IsQuesthighSpeed;
                float timeScale = UserDataLoader.SaveData.IsQuesthighSpeed ? 2.0f : 1.0f;
                Time.timeScale = timeScale;
                UpdateDisplayState();
            }
        }

        void UpdateDisplayState() {
            KillCurrentSequence();

            // High speed shows the second pair with the fade; single-player at normal speed shows
            // the first pair; multiplayer at normal speed shows neither.
            if(IsQuestHighSpeed()) {
                DisplayIndicator1(false);
                DisplayIndicator2(true);

                StartFadeInOut();
            }
            else if (GameManager.Instance.IsSingleplayMode()) {
                DisplayIndicator1(true);
                DisplayIndicator2(false);
            }
            else {
                DisplayIndicator1(false);
                DisplayIndicator2(false);
            }
        }

        void DisplayIndicator1(bool onoff) {
            DisplayImage(iconImage1, onoff);
            DisplayImage(labelImage1, onoff);
        }

        void DisplayIndicator2(bool onoff) {
            DisplayImage(iconImage2, onoff);
            DisplayImage(labelImage2, onoff);
        }

        void DisplayImage(Image image, bool onoff) {
            if (image != null) {
                image.gameObject.SetActive(onoff);
            }
        }

        // Use this for initialization
        void Start() {
            // 保存された2倍速を表示だけでなく速さにも反映する
            Time.timeScale = IsQuestHighSpeed() ? 2.0f : 1.0f;
            this.UpdateDisplayState();
        }

        /// <summary>
        /// Unity calls OnEnable before Start and again on every re-enable, so the display refreshes
        /// each time.
        /// </summary>
        void OnEnable() {
            this.UpdateDisplayState();
        }

        void OnDestroy() {
            // クイズを出たら等速に戻す（保存された2倍速は次の Start で反映）
            Time.timeScale = 1.0f;
            // Saving keeps the toggled flag even though timeScale is reset to 1 above.
            UserDataLoader.Save();
        }
    }
}
