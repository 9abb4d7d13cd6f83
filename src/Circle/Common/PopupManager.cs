/*
 * Shows one modal popup at a time, built on MenuBase's in and out animations. It also toggles the
 * shared now-loading and scene-loading objects through static methods. The Show* wrappers start
 * the ShowPopupMain coroutine. That coroutine waits out any running animation and closes a popup
 * that is already open. It then picks a layout and button group from the mode, sizes the window
 * and animates the panel in with its buttons disabled. OnEndInAnim re-enables the buttons. A
 * button press or ClosePopup stores the pressed id and animates the panel out. OnEndOutAnim then
 * clears isOpen and passes that id to the stored callback.
 */
using UnityEngine;
using System;
using System.Collections;
using UnityEngine.UI;
using TMPro;

namespace Circle.Common
{
    /// <summary>
    /// Scene singleton for popups; the first instance to wake keeps the role and every later one
    /// destroys its own GameObject.
    /// </summary>
    public class PopupManager : MenuBase
    {
        /* Singleton instance */
        static PopupManager instance;
        public static PopupManager Instance { get { return instance; } }

        /* This flag is true when because it cannot open multiple times at the same time (multiple can not be opened)*/
        volatile bool isOpen = false;

        /// <summary>
        /// The ture is dialog is showing.
        /// </summary>
        public bool IsOpen { get { return isOpen; } }

        /// <summary>
        /// NowLoading object.
        /// </summary>
        public GameObject nowLoading;
        /// <summary>
        /// Static copy of nowLoading, filled in Awake, so the static ShowNowLoading and
        /// IsShowNowLoading work without an instance reference; it stays null until a PopupManager
        /// has woken.
        /// </summary>
        static GameObject staticNowLoading = null;

        /// <summary>
        /// Scene loading.
        /// </summary>
        public GameObject sceneLoading;
        /// <summary>
        /// Static copy of sceneLoading, filled in Awake for ShowSceneLoading and
        /// IsShowSceneLoading; while it is null those methods do nothing or report false.
        /// </summary>
        static GameObject staticSceneLoading = null;

        /// <summary>
        /// Tips panel.
        /// </summary>
        public DownloadTipsPanel tipsPanel;

        /// <summary>
        /// The background image of the window.
        /// </summary>
        public GameObject windowImage;

        /// <summary>
        /// Window size, text box size and text Y offset for each of the five layouts; SetPopupSize
        /// chooses one set from the PopupSize and from whether buttonNum is above zero.
        /// </summary>
        public Vector2 normalPopupSize = Vector2.zero;
        public Vector2 normalTextSize = Vector2.zero;
        public float normalTextOffsetY = 0f;
        public Vector2 titlePopupSize = Vector2.zero;
        public Vector2 titleTextSize = Vector2.zero;
        public float titleTextOffsetY = 0f;
        public Vector2 buttonPopupSize = Vector2.zero;
        public Vector2 buttonTextSize = Vector2.zero;
        public float buttonTextOffsetY = 0f;
        public Vector2 bothPopupSize = Vector2.zero;
        public Vector2 bothTextSize = Vector2.zero;
        public float bothTextOffsetY = 0f;
        public Vector2 smallPopupSize = Vector2.zero;
        public Vector2 smallTextSize = Vector2.zero;
        public float smallTextOffsetY = 0f;

        /// <summary>
        /// Buttons1.
        /// </summary>
        public GameObject buttons1;
        /// <summary>
        /// Button 1
        /// </summary>
        public Button button1_1;
        /// <summary>
        /// Buttons2.
        /// </summary>
        public GameObject buttons2;
        /// <summary>
        /// Button 2.
        /// </summary>
        public Button button2_1;
        /// <summary>
        /// Button 2 2.
        /// </summary>
        public Button button2_2;
        /// <summary>
        /// Buttons3.
        /// </summary>
        public GameObject buttons3;
        /// <summary>
        /// Button 3 1.
        /// </summary>
        public Button button3_1;
        /// <summary>
        /// Button 3 2
        /// </summary>
        public Button button3_2;
        /// <summary>
        /// Button 3_3.
        /// </summary>
        public Button button3_3;
        /// <summary>
        /// Closes the icon.
        /// </summary>
        public Button closeIcon;
        /// <summary>
        /// Closes the icon offset.
        /// </summary>
        public Vector2 closeIconOffset = Vector2.zero;
        /// <summary>
        /// The black back.
        /// </summary>
        public GameObject blackBG;
        /// <summary>
        /// The popup title.
        /// </summary>
        public GameObject popupTitle;
        /// <summary>
        /// The popup text.
        /// </summary>
        public GameObject popupText;

        /// <summary>
        /// Size of the popup.
        /// </summary>
        public PopupSize popupSize = PopupSize.Normal;

        /// <summary>
        /// Buttons count.
        /// </summary>
        int buttonNum = 0;

        /// <summary>
        /// Close icon flag for the current popup; ShowPopupMain stores the caller's value, but most
        /// preset modes overwrite it.
        /// </summary>
        bool isShowCloseIcon = false;

        /// <summary>
        /// Pressed button identifier 1 to 3.  0 is the close icon or a close without a button.
        /// </summary>
        int pressedButtonId;

        /// <summary>
        /// Call back function.
        /// </summary>
        Action<int> onClosePopup = null;


        /// <summary>
        /// Gets the button number.
        /// </summary>
        /// <value>The button number.</value>
        public int ButtonNum { get{ return buttonNum; } }


        /// <summary>
        /// Only the first instance publishes its loading objects to the static fields, so the
        /// static helpers always act on the objects of the surviving instance.
        /// </summary>
        void Awake()
        {
            if (instance == null) {
                instance = this;
                staticNowLoading = nowLoading;
                staticSceneLoading = sceneLoading;

            } else {
                Destroy (this.gameObject);
            }
        }


        // Use this for initialization
        public void Start()
        {

        }


        /// <summary>
        /// Shows the popup yes/no.
        /// </summary>
        public void ShowPopupYesNo(string title, string text, Action<int> onClosePopup = null, bool disableOK = false)
        {
            // Only an exact empty string counts as no title; a null title takes the titled branch
            // and keeps the Title size later.
            if (title == string.Empty) {
                StartCoroutine (ShowPopupMain (string.Empty, text, PopupMode.YesNo, onClosePopup));
            } else {
                StartCoroutine (ShowPopupMain (title, text, PopupMode.YesNoTitle, onClosePopup));
            }

            // This method and ShowPopup set button2_1's interactable flag and colours. ShowPopup
            // always restores the first button to its enabled look.
            if (disableOK) {
                // Gray text and a darker gray image mark the first button of the two-button group
                // as disabled. SetButtonEnabled toggles Button.enabled rather than interactable,
                // so this state survives the enable and disable cycles of the animations.
                button2_1.interactable = false;
                button2_1.GetComponentInChildren<TextMeshProUGUI> ().color = new Color (171.0f/255.0f, 171.0f/255.0f, 171.0f/255.0f, 1);
                button2_1.GetComponent<Image> ().color = new Color (128.0f/255.0f, 128.0f/255.0f, 128.0f/255.0f, 1);
            } else {
                // Restores white text and image, because an earlier call with disableOK may have
                // left this button grayed out.
                button2_1.interactable = true;
                button2_1.GetComponentInChildren<TextMeshProUGUI> ().color = new Color (1, 1, 1, 1);
                button2_1.GetComponent<Image> ().color = new Color (1, 1, 1, 1);
            }
        }


        /// <summary>
        /// Shows the popup yes.
        /// </summary>
        public void ShowPopupYes(string title, string text, Action<int> onClosePopup = null)
        {
            // An empty title gives the untitled Normal layout with one button; any other title
            // gives the Title layout.
            if (title == string.Empty) {
                StartCoroutine (ShowPopupMain (string.Empty, text, PopupMode.Yes, onClosePopup));
            } else {
                StartCoroutine (ShowPopupMain (title, text, PopupMode.YesTitle, onClosePopup));
            }
        }


        /// <summary>
        /// Shows the popup with close icon.
        /// </summary>
        public void ShowPopupClose(string title, string text, Action<int> onClosePopup = null)
        {
            // Neither mode has buttons, so only the close icon or PushedButton(0) and ClosePopup
            // can dismiss these popups.
            if (title == string.Empty) {
                StartCoroutine (ShowPopupMain (string.Empty, text, PopupMode.CloseIcon, onClosePopup));
            } else {
                StartCoroutine (ShowPopupMain (title, text, PopupMode.TitleCloseIcon, onClosePopup));
            }
        }


        /// <summary>
        /// Shows the small popup with close icon.
        /// </summary>
        public void ShowPopupSmall(string text, Action<int> onClosePopup = null)
        {
            // The small layout never has a title or buttons, so only the text is passed on.
            StartCoroutine (ShowPopupMain (string.Empty, text, PopupMode.SmallCloseIcon, onClosePopup));
        }


        /// <summary>
        /// Shows the popup.
        /// </summary>
        public void ShowPopup(string title, string text, PopupMode popupMode = PopupMode.CloseIcon, Action<int> onClosePopup = null,
            string btnText1 = "", string btnText2 = "", string btnText3 = "", bool isShowCloseIcon = false, bool isSmall = false)
        {
            // Resets the first button of the two-button group to interactable and white first,
            // undoing any earlier ShowPopupYesNo call with disableOK.
            button2_1.interactable = true;
            button2_1.GetComponentInChildren<TextMeshProUGUI> ().color = new Color (1, 1, 1, 1);
            button2_1.GetComponent<Image> ().color = new Color (1, 1, 1, 1);
            StartCoroutine (ShowPopupMain(title, text, popupMode, onClosePopup, btnText1, btnText2, btnText3, 
                isShowCloseIcon, isSmall));
        }


        /// <summary>
        /// Shows the popup main.
        /// </summary>
        public IEnumerator ShowPopupMain(string title, string text, PopupMode popupMode = PopupMode.CloseIcon, Action<int> onClosePopup = null,
            string btnText1 = "", string btnText2 = "", string btnText3 = "", bool isShowCloseIcon = false, bool isSmall = false)
        {
            // Waits one frame at a time until the panel animation finishes, so that the layout is
            // not changed while the panel is in motion.
            while (IsAnimation) {
                yield return 0;
            }
            // A popup that is already open is closed with id 0 first. The loop waits until
            // OnEndOutAnim clears isOpen, and that call hands 0 to the old callback before the new
            // one is stored below.
            if (isOpen) {
                ClosePopup ();
                while (isOpen) {
                    yield return 0;
                }
            }
            Debug.LogWarning("//////////// text=" + text);

            // The callback and pressed id are set only after any earlier popup has fully closed,
            // so the earlier close cannot deliver to the new caller.
            this.onClosePopup = onClosePopup;
            this.isShowCloseIcon = isShowCloseIcon;
            
            pressedButtonId = 0;

            popupTitle.GetComponent<TextMeshProUGUI> ().text = title;
            popupText.GetComponent<TextMeshProUGUI> ().text = text;

            // Each mode sets popupSize, buttonNum and the close icon flag. A mode with no case
            // here leaves all three as the previous popup set them.
            switch (popupMode) {
            case PopupMode.Custom:
                /* Custom popup */
                popupSize = PopupSize.Normal;
                // In Custom mode, a non-empty title selects Title size, and isSmall overrides both
                // to Small.
                if (title != string.Empty) {
                    popupSize = PopupSize.Title;
                }
                if (isSmall) {
                    popupSize = PopupSize.Small;
                }

                if (popupSize != PopupSize.Small) {
                    // The button count is one less than the position of the first empty label:
                    // "OK", "", "" gives 1, and "Yes", "No", "" gives 2. Small popups always get
                    // 0.
                    if (btnText1 == string.Empty) {
                        buttonNum = 0;
                    } else if (btnText2 == string.Empty) {
                        buttonNum = 1;
                    } else if (btnText3 == string.Empty) {
                        buttonNum = 2;
                    } else {
                        buttonNum = 3;
                    }
                } else {
                    buttonNum = 0;
                }
                // All three labels are written even when fewer buttons are shown, since hidden
                // groups keep whatever text they hold.
                SetButtonTitle (1, btnText1);
                SetButtonTitle (2, btnText2);
                SetButtonTitle (3, btnText3);
                break;

            case PopupMode.OK:
                /* [O K] */
                popupSize = PopupSize.Title;
                buttonNum = 1;
                this.isShowCloseIcon = false;
                SetButtonTitle (1, "O K");
                break;

            case PopupMode.Close:
                /* [Close] */
                popupSize = PopupSize.Title;
                buttonNum = 1;
                this.isShowCloseIcon = false;
                SetButtonTitle (1, "閉じる");
                break;

            case PopupMode.YesNoCancel:
                /* [Yes/No/Cancel] */
                popupSize = PopupSize.Title;
                buttonNum = 3;
                this.isShowCloseIcon = false;
                SetButtonTitle (1, "はい");
                SetButtonTitle (2, "いいえ");
                SetButtonTitle (3, "キャンセル");
                break;

            case PopupMode.OKCloseIcon:
                /* [O K] with close icon */
                popupSize = PopupSize.Title;
                buttonNum = 1;
                this.isShowCloseIcon = true;
                SetButtonTitle (1, "O K");
                ShowButtons (buttonNum);
                break;

            case PopupMode.CloseCloseIcon:
                /* [Close] with close icon */
                popupSize = PopupSize.Title;
                buttonNum = 1;
                this.isShowCloseIcon = true;
                SetButtonTitle (1, "閉じる");
                ShowButtons (buttonNum);
                break;

            case PopupMode.YesNoCloseIcon:
                /* [Yes/No] with close icon */
                popupSize = PopupSize.Title;
                buttonNum = 2;
                this.isShowCloseIcon = true;
                SetButtonTitle (1, "はい");
                SetButtonTitle (2, "いいえ");
                ShowButtons (buttonNum);
                break;

            case PopupMode.YesNoTitle:
                /* [Yes/No] not close */
                popupSize = PopupSize.Title;
                buttonNum = 2;
                this.isShowCloseIcon = false;
                SetButtonTitle (1, "はい");
                SetButtonTitle (2, "いいえ");
                break;

            case PopupMode.YesNo:
                /* [Yes/No] normal */
                popupSize = PopupSize.Normal;
                buttonNum = 2;
                this.isShowCloseIcon = false;
                SetButtonTitle (1, "はい");
                SetButtonTitle (2, "いいえ");
                break;

            case PopupMode.Yes:
                /* [Yes] normal */
                popupSize = PopupSize.Normal;
                buttonNum = 1;
                this.isShowCloseIcon = false;
                SetButtonTitle (1, "はい");
                break;

            case PopupMode.YesTitle:
                /* [Yes] title */
                popupSize = PopupSize.Title;
                buttonNum = 1;
                this.isShowCloseIcon = false;
                SetButtonTitle (1, "はい");
                break;

            case PopupMode.TitleCloseIcon:
                /* [Close] with title */
                popupSize = PopupSize.Title;
                buttonNum = 0;
                this.isShowCloseIcon = true;
                break;

            case PopupMode.CloseIcon:
                /* Only close icon */
                popupSize = PopupSize.Normal;
                buttonNum = 0;
                this.isShowCloseIcon = true;
                break;

            case PopupMode.SmallCloseIcon:
                /* Only close icon */
                popupSize = PopupSize.Small;
                buttonNum = 0;
                this.isShowCloseIcon = true;
                break;
            }

            // Title sizes need a title string. For example, mode OK with an empty title drops to
            // Normal, and because buttonNum is 1 SetPopupSize then uses buttonPopupSize.
            if (popupSize == PopupSize.Title && title == string.Empty) {
                popupSize = PopupSize.Normal;
            }

            // Must follow the switch, because SetPopupSize reads buttonNum to choose between the
            // with-button and without-button dimensions.
            SetPopupSize (popupSize, this.isShowCloseIcon);

            ShowButtons (buttonNum);
            blackBG.SetActive (true);
            // isOpen turns true before PanelIn, so a Show call made during the in-animation will
            // wait for IsAnimation and then close this popup.
            isOpen = true;

            SetActiveAll (true);
            // Buttons stay disabled during the in-animation, so a tap cannot close the popup
            // before it has fully appeared; OnEndInAnim turns them back on.
            SetButtonEnabled (false);
            PanelIn ();
        }
        

        /// <summary>
        /// Hook that runs when the panel's in-animation finishes. It hides the now-loading
        /// indicator, because a popup has replaced whatever was loading, and it unlocks the
        /// buttons.
        /// </summary>
        protected override void OnEndInAnim ()
        {
            base.OnEndInAnim ();
            ShowNowLoading (false);
            SetButtonEnabled (true);
        }


        /// <summary>
        /// Closes the popup without a button.
        /// </summary>
        public void ClosePopup()
        {
            // Does nothing when no popup is open. Otherwise it reports id 0, as the close icon
            // does, and disables the buttons so that a press during the out-animation cannot
            // replace that id.
            if (isOpen) {
                pressedButtonId = 0;
                SetButtonEnabled (false);
                PanelOut ();
            }
        }
        

        /// <summary>
        /// Shows the buttons.
        /// </summary>
        /// <param name="btnNum">Button number (0 ~ 3)</param>
        public void ShowButtons(int btnNum)
        {
            // Exactly one button group is active for counts 1 to 3, and none for 0. Any other
            // value leaves the groups as they were.
            switch (btnNum) {
            case 0:
                /* CloseIcon */
                buttons1.SetActive (false);
                buttons2.SetActive (false);
                buttons3.SetActive (false);
                break;

            case 1:
                /* Ok / Close / Cancel */
                buttons1.SetActive (true);
                buttons2.SetActive (false);
                buttons3.SetActive (false);
                break;
                
            case 2:
                /* YesNo/ OkCancel / CloseOk */
                buttons1.SetActive (false);
                buttons2.SetActive (true);
                buttons3.SetActive (false);
                break;
                
            case 3:
                /* YesNoCancel */
                buttons1.SetActive (false);
                buttons2.SetActive (false);
                buttons3.SetActive (true);
                break;
            }
        }


        /// <summary>
        /// Sets the button enabled.
        /// </summary>
        public void SetButtonEnabled(bool enabled)
        {
            // Toggles the Button components themselves for every group and the close icon, whether
            // or not they are visible. This lock is separate from the interactable flag that
            // disableOK sets.
            button1_1.enabled = enabled;
            button2_1.enabled = enabled;
            button2_2.enabled = enabled;
            button3_1.enabled = enabled;
            button3_2.enabled = enabled;
            button3_3.enabled = enabled;
            closeIcon.enabled = enabled;
        }


        /// <summary>
        /// Sets the size of the popup.
        /// </summary>
        public void SetPopupSize(PopupSize psize, bool isShow)
        {
            // Defaults to the Normal no-button values, which remain in use if psize matches no
            // case.
            Vector2 size = normalPopupSize;
            Vector2 textSize = normalTextSize;
            float textOffsetY = normalTextOffsetY;

            switch (psize) {
            // Normal and Small layouts clear the title text. A title passed with a Normal or Small
            // size is therefore not shown.
            case PopupSize.Normal:
                /* Normal (message only or message with button) */
                if (buttonNum > 0) {
                    size = buttonPopupSize;
                    textSize = buttonTextSize;
                    textOffsetY = buttonTextOffsetY;
                } else {
                    size = normalPopupSize;
                    textSize = normalTextSize;
                    textOffsetY = normalTextOffsetY;
                }
                popupTitle.GetComponent<TextMeshProUGUI> ().text = string.Empty;
                break;
                
            case PopupSize.Title:
                /* Title (Title and message only or Title, message with button) */
                if (buttonNum > 0) {
                    size = bothPopupSize;
                    textSize = bothTextSize;
                    textOffsetY = bothTextOffsetY;
                } else {
                    size = titlePopupSize;
                    textSize = titleTextSize;
                    textOffsetY = titleTextOffsetY;
                }
                break;

            case PopupSize.Small:
                /* Small (messege only) */
                size = smallPopupSize;
                textSize = smallTextSize;
                textOffsetY = smallTextOffsetY;
                popupTitle.GetComponent<TextMeshProUGUI> ().text = string.Empty;
                break;
            }
            
            Debug.Log ("winSize=[" + size.x + "," + size.y + "]");
            windowImage.GetComponent<RectTransform>().sizeDelta = size;
            popupText.GetComponent<RectTransform>().sizeDelta = textSize;
            popupText.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, textOffsetY);
            
            /* The position of the close button is relative to the dialog position Since it is determined by multiplying the size by 1/2*/
            Vector2 pos = new Vector2(size.x / 2, size.y / 2) + closeIconOffset;
            
            ShowCloseIcon(pos, isShow);
        }


        /// <summary>
        /// Shows the close icon.
        /// </summary>
        public void ShowCloseIcon(Vector2 pos, bool isShow)
        {
            // Activation and position are both set every time, so a hidden icon is still moved to
            // match the current layout.
            closeIcon.gameObject.SetActive (isShow);
            closeIcon.gameObject.GetComponent<RectTransform>().anchoredPosition = pos;
        }


        /// <summary>
        /// Sets the button title.
        /// </summary>
        public void SetButtonTitle(int btnId, string title)
        {
            // Button slot 1 exists in all three groups and slot 2 in groups 2 and 3. Each label is
            // written to every copy, so the text is correct whichever group ShowButtons activates.
            // Ids other than 1 to 3 are ignored.
            switch (btnId) {
            case 1:
                button1_1.gameObject.GetComponentInChildren<TextMeshProUGUI> ().text = title;
                button2_1.gameObject.GetComponentInChildren<TextMeshProUGUI> ().text = title;
                button3_1.gameObject.GetComponentInChildren<TextMeshProUGUI> ().text = title;
                break;
        
            case 2:
                button2_2.gameObject.GetComponentInChildren<TextMeshProUGUI> ().text = title;
                button3_2.gameObject.GetComponentInChildren<TextMeshProUGUI> ().text = title;
                break;
        
            case 3:
                button3_3.gameObject.GetComponentInChildren<TextMeshProUGUI> ().text = title;
                break;
            }
        }


        /// <summary>
        /// Raises the push close icon event.
        /// </summary>
        public void OnPushCloseIcon()
        {
            // The close icon reports 0, the same id that ClosePopup gives to a close without a
            // button.
            PushedButton (0);
        }


        /// <summary>
        /// Raises the push button1 event.
        /// </summary>
        public void OnPushButton1()
        {
            PushedButton (1);
        }


        /// <summary>
        /// Raises the push button2 event.
        /// </summary>
        public void OnPushButton2()
        {
            PushedButton (2);
        }


        /// <summary>
        /// Raises the push button3 event.
        /// </summary>
        public void OnPushButton3()
        {
            PushedButton (3);
        }

        
        /// <summary>
        /// Raised the push button event.
        /// </summary>
        public void PushedButton(int btnId)
        {
            // The id is stored now but reaches the callback only after the out-animation, in
            // OnEndOutAnim. The buttons are disabled so that a second tap cannot overwrite the id.
            pressedButtonId = btnId;
            SetButtonEnabled (false);
            PanelOut ();
        }

        /// <summary>
        /// Hook that runs when the panel's out-animation finishes.
        /// </summary>
        protected override void OnEndOutAnim ()
        {
            base.OnEndOutAnim ();
            // isOpen is cleared first, which releases any ShowPopupMain coroutine that is waiting
            // to open the next popup.
            isOpen = false;

            blackBG.SetActive (false);
            // The buttons are re-enabled while hidden, and the next ShowPopupMain disables them
            // again before its in-animation.
            SetButtonEnabled (true);
            
            // The callback is not cleared after it is invoked, so the same callback runs on each
            // later close until ShowPopupMain or SetCallback replaces it.
            if (onClosePopup != null) {
                onClosePopup (pressedButtonId);
            }
        }


        /// <summary>
        /// Sets the callback.
        /// </summary>
        /// <param name="onClosePopup">On close popup.</param>
        public void SetCallback(Action<int> onClosePopup = null)
        {
            // Replaces the callback of the current popup, for example one opened with a null
            // callback. A later Show call overwrites it.
            this.onClosePopup = onClosePopup;
        }


        /// <summary>
        /// Shows the now loading.
        /// </summary>
        /// <param name="isShow">If set to <c>true</c> is show.</param>
        public static void ShowNowLoading(bool isShow)
        {
            // Does nothing when no instance has registered a now-loading object.
            if (staticNowLoading != null) {
                staticNowLoading.SetActive (isShow);
            }
        }


        /// <summary>
        /// Reports the now-loading object's own active flag, which is false when no object is
        /// registered. A parent's state does not affect the result.
        /// </summary>
        public static bool IsShowNowLoading()
        {
            bool ret = false;
            
            if (staticNowLoading != null) {
                ret = staticNowLoading.activeSelf;
            }
            
            return ret;
        }

        
        /// <summary>
        /// Besides toggling the scene-loading object, starts the tips coroutine on the singleton
        /// when the tips panel allows it, and stops the tips when hiding. The instance is only used
        /// when the static object is set, because both are assigned together in Awake.
        /// </summary>
        public static void ShowSceneLoading(bool isShow)
        {
            if (staticSceneLoading != null) {
                staticSceneLoading.SetActive (isShow);
                if (isShow) {
                    if (instance.tipsPanel.DoShowTips) {
                        instance.StartCoroutine (instance.tipsPanel.DoStartTips ());
                    }
                } else {
                    instance.tipsPanel.DoStopTips ();
                }
            }
        }


        /// <summary>
        /// Reports the scene-loading object's own active flag, which is false when no object is
        /// registered.
        /// </summary>
        public static bool IsShowSceneLoading()
        {
            bool ret = false;
            
            if (staticSceneLoading != null) {
                ret = staticSceneLoading.activeSelf;
            }
            
            return ret;
        }


        void Update ()
        {
            
        }
    }
}
