/*
 * Shows a popup that asks the player how much event stamina to spend and returns the choice
 * through a callback. Open stores the callback and mode, fills in the stamina and notice texts,
 * activates the panel and starts the frame-in animation. isSelectTiming turns true only when that
 * animation ends, so the three click handlers ignore clicks until then. The first accepted click
 * clears the flag, records lastSelected and starts the frame-out. When the frame-out ends, the
 * callback receives lastSelected and is dropped, and then the popup is deactivated.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using TMPro;
using System.Text;

namespace Circle
{
    public class EventCStaminaSelectPopup : MonoBehaviour
    {
        /// <summary>
        /// SetupItem uses this mode to choose which controls are visible: Normal shows the one- and
        /// full-stamina buttons, and ZeroStamina shows the zero button and the second notice.
        /// </summary>
        public enum SelectMode
        {
            Normal = 0,
            ZeroStamina = 1,
        }

        /// <summary>
        /// Passed to the completion callback, where None means the popup was closed without a
        /// choice.
        /// </summary>
        public enum SelectStamina
        {
            None = -1,
            Normal = 0,
            Full = 1,
            Zero = 2,
        }

        public const int NormalAttackStamina = 1;
        public const int FullAttackStamina = 3;
        /// <summary>
        /// The stamina number replaces {0} inside a color rich-text tag, which TextMeshPro renders
        /// as red.
        /// </summary>
        private const string CurrentStaminaMessageFormat = "現在の討伐スタミナ: <color=#cb2f2f>{0}</color>";
        private const string NoticeMessageFormat = "※{0}では討伐スタミナを消費します";
        /// <summary>
        /// Title used when the chapter list is null or empty, or when no chapter matches chapterId.
        /// </summary>
        private const string DefalutEventTitle = "レイドボスイベント";

        public RectTransform mainPanel;
        public TextMeshProUGUI currentStaminaValueText;
        public TextMeshProUGUI oneStaminaValueText;
        public TextMeshProUGUI fullStaminaValueText;
        public Button oneStaminaButton;
        public Button fullStaminaButton;
        public Button zeroStaminaButton;
        public TextMeshProUGUI notice2LabelText;
        public TextMeshProUGUI noticeLabelText;

        private SelectMode selectMode;
        private SelectStamina lastSelected = SelectStamina.None;
        /// <summary>
        /// Set to null after it is invoked, so one Open leads to at most one callback call.
        /// </summary>
        private System.Action<SelectStamina> actionCompleted = null;
        /// <summary>
        /// Stays false from Open until the frame-in ends, and again after the first accepted click,
        /// so rapid double clicks produce only one result.
        /// </summary>
        private bool isSelectTiming = false;
        /// <summary>
        /// Read once in SetupItem and not refreshed while the popup stays open.
        /// </summary>
        private int displayStamina;

        /// <summary>
        /// Closing reports None to the callback after the frame-out ends.
        /// </summary>
        public void OnClickCloseButton()
        {
            if (isSelectTiming)
            {
                isSelectTiming = false;
                lastSelected = SelectStamina.None;
                MainPanelFrameOut(OnFrameOutCompleted);
                SoundManager.Instance.Play("se_cancel_01");
            }
        }

        public void OnClickOneStaminaButton()
        {
            if (isSelectTiming)
            {
                isSelectTiming = false;
                // In ZeroStamina mode this handler reports Zero instead of Normal.
                lastSelected = (selectMode == SelectMode.ZeroStamina)
                    ? SelectStamina.Zero : SelectStamina.Normal;
                MainPanelFrameOut(OnFrameOutCompleted);
                SoundManager.Instance.Play("se_ok_02");
            }                
        }

        public void OnClickFullStaminaButton()
        {
            if (isSelectTiming)
            {
                isSelectTiming = false;
                lastSelected = SelectStamina.Full;
                MainPanelFrameOut(OnFrameOutCompleted);
                SoundManager.Instance.Play("se_ok_02");
            }            
        }

        /// <summary>
        /// Clearing isSelectTiming here means a reopened popup accepts no clicks until its frame-in
        /// finishes, and the new callback replaces any earlier one that has not yet fired.
        /// </summary>
        public void Open(System.Action<SelectStamina> onCompleted, SelectMode selectMode, int chapterId)
        {
            actionCompleted = onCompleted;
            this.selectMode = selectMode;
            isSelectTiming = false;
            SetupItem(chapterId);
            ShowPanel();
            MainPanelFrameIn(OnFrameInCompleted);
            SoundManager.Instance.Play("se_popup_02");            
        }

        private void OnFrameInCompleted()
        {
            isSelectTiming = true;
        }

        /// <summary>
        /// The callback runs while the popup is still active, and the popup is deactivated
        /// afterwards.
        /// </summary>
        private void OnFrameOutCompleted()
        {
            DoActionCompleted();
            HidePanel();
        }

        private void ShowPanel() {
            if (mainPanel != null) {
                mainPanel.gameObject.SetActive(true);
            }
            gameObject.SetActive(true);
        }

        private void HidePanel() {
            if (mainPanel != null) {
                mainPanel.gameObject.SetActive(false);
            }
            gameObject.SetActive(false);
        }

        private void DoActionCompleted()
        {
            if(actionCompleted != null)
            {
                actionCompleted(lastSelected);
                actionCompleted = null;
            }
        }

        /// <summary>
        /// If mainPanel or its animation component is missing, onCompleted runs at once, so the
        /// popup still becomes selectable without the animation; the warning text is the same in
        /// both cases.
        /// </summary>
        private void MainPanelFrameIn(System.Action onCompleted)
        {
            if (mainPanel != null)
            {
                var frameAnimation = mainPanel.GetComponent<BoostTicketSelectPopupFrameInOut>();
                if (frameAnimation != null)
                {
                    frameAnimation.StartFrameIn(onCompleted, 0.3f);
                    return;
                }
            }

            Debug.LogWarning("not set mainPanel");
            onCompleted();
        }

        /// <summary>
        /// Uses the same fallback as the frame-in, so the choice still reaches the callback even
        /// when no animation component is found.
        /// </summary>
        private void MainPanelFrameOut(System.Action onCompleted)
        {
            if (mainPanel != null)
            {
                var frameAnimation = mainPanel.GetComponent<BoostTicketSelectPopupFrameInOut>();
                if (frameAnimation != null)
                {
                    frameAnimation.StartFrameOut(onCompleted, 0.3f);
                    return;
                }
            }

            Debug.LogWarning("not set mainPanel");
            onCompleted();
        }

        /// <summary>
        /// Both texts are filled before visibility is set, so the notice label already holds text
        /// whether it ends up shown or hidden.
        /// </summary>
        private void SetupItem(int chapterId)
        {
            displayStamina = GetCurrentEventCStamina();
            SetupCurrentStaminaValue(displayStamina);
            SetupNoticeLabelText(chapterId);
            if (selectMode == SelectMode.ZeroStamina) {
                HideNormalStaminaItems();
                ShowZeroStaminaItems();
                HideNoticeLabelText();
            } else {
                ShowNormalStaminaItems();
                HideZeroStaminaItems();
                ShowNoticeLabelText();
            }            
        }

        /// <summary>
        /// The format takes the chapter title in {0}; an unassigned label only logs a warning.
        /// </summary>
        private void SetupNoticeLabelText(int chapterId)
        {
            if (noticeLabelText != null)
            {
                var title = GetEventCTitleText(chapterId);
                var builder = new StringBuilder(64);
                builder.AppendFormat(NoticeMessageFormat, title);
                noticeLabelText.text = builder.ToString();
            }
            else
            {
                Debug.LogWarning("not set");
            }
        }

        private void ShowNoticeLabelText()
        {
            if (noticeLabelText != null) {
                noticeLabelText.gameObject.SetActive(true);
            }
        }

        private void HideNoticeLabelText()
        {
            if (noticeLabelText != null) {
                noticeLabelText.gameObject.SetActive(false);
            }
        }

        private string GetEventCTitleText(int chapterId)
        {
            var list = GameManager.Instance.EventCChapter();
            if (list != null && list.Length > 0)
            {
                // FindIndex returns -1 when no entry has a matching mstChapterId. For example, a
                // list with ids 10 and 11 and chapterId 12 gives -1, and the default title is
                // used.
                var index = Array.FindIndex(list, c => c.mstChapterId == chapterId);
                return (index >= 0) ? list[index].name : DefalutEventTitle;
            }

            return DefalutEventTitle;
        }

        private void SetupCurrentStaminaValue(int stamina)
        {
            if(currentStaminaValueText != null)
            {
                var builder = new StringBuilder(64);
                builder.AppendFormat(CurrentStaminaMessageFormat, stamina.ToString());
                currentStaminaValueText.text = builder.ToString();
            }
            else
            {
                Debug.LogWarning("not set");
            }
        }

        private int GetCurrentEventCStamina() {
            // Reads the current action point value stored under the key "2".
            return GameManager.Instance.GameData.GetCurrentActionPoint("2");
        }

        /// <summary>
        /// Each reference is null-checked, so unassigned inspector fields are skipped without
        /// errors.
        /// </summary>
        private void ShowZeroStaminaItems()
        {
            if (zeroStaminaButton != null) {
                zeroStaminaButton.gameObject.SetActive(true);
            }

            if (notice2LabelText != null)
            {
                notice2LabelText.gameObject.SetActive(true);
            }
        }

        private void HideZeroStaminaItems()
        {
            if (zeroStaminaButton != null)
            {
                zeroStaminaButton.gameObject.SetActive(false);
            }

            if (notice2LabelText != null)
            {
                notice2LabelText.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Shown together with HideZeroStaminaItems in Normal mode, so the two button sets are
        /// never visible at the same time.
        /// </summary>
        private void ShowNormalStaminaItems()
        {
            if (oneStaminaButton != null) {
                oneStaminaButton.gameObject.SetActive(true);
            }

            if (fullStaminaButton != null) {
                fullStaminaButton.gameObject.SetActive(true);
            }
        }

        private void HideNormalStaminaItems()
        {
            if (oneStaminaButton != null) {
                oneStaminaButton.gameObject.SetActive(false);
            }

            if (fullStaminaButton != null) {
                fullStaminaButton.gameObject.SetActive(false);
            }
        }

        // Update is called once per frame
        void Update()
        {

        }
    }
}
