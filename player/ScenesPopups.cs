// The popup object a scene holds: Circle.Common.PopupManager (the modal dialog, the now-loading
// and scene-loading indicators and the loading tips panel) with its serialized references filled
// with blank objects, as its prefab would be.
using Circle;
using Circle.Common;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Player
{
    public static partial class Scenes
    {
        /// <summary>
        /// The root "PopupManager": blackBG; "Popup" (MenuBase's parentObj, with a CanvasGroup)
        /// holding "Window", the one object MenuBase animates (by scale, in and out), with
        /// windowImage, popupTitle, popupText, the groups buttons1..3, the buttons with a "Text"
        /// label each and closeIcon; nowLoading and sceneLoading (hidden), the latter holding the
        /// tipsPanel. The buttons sit beside their groups, not under them: PopupManager labels the
        /// buttons of every group through GetComponentInChildren, which finds nothing under an
        /// inactive object, while ShowButtons leaves only one group shown.
        /// </summary>
        public static GameObject PopupManagerRoot()
        {
            var root = Root("PopupManager", typeof(PopupManager));
            var popup = root.GetComponent<PopupManager>();

            popup.blackBG = Child(root, "blackBG", typeof(Image));
            popup.blackBG.SetActive(false);

            popup.parentObj = Child(root, "Popup", typeof(CanvasGroup));
            var window = Child(popup.parentObj, "Window");
            popup.objs = new[] { window };
            popup.rightDownSideObjs = new GameObject[0];
            popup.inAnimMode = MenuBase.AnimMode.Scale;
            popup.outAnimMode = MenuBase.AnimMode.Scale;

            popup.windowImage = Child(window, "windowImage", typeof(Image));
            popup.popupTitle = Child(window, "popupTitle", typeof(TextMeshProUGUI));
            popup.popupText = Child(window, "popupText", typeof(TextMeshProUGUI));
            popup.buttons1 = Child(window, "buttons1");
            popup.buttons2 = Child(window, "buttons2");
            popup.buttons3 = Child(window, "buttons3");
            popup.button1_1 = PopupButton(window, "button1_1", popup.OnPushButton1);
            popup.button2_1 = PopupButton(window, "button2_1", popup.OnPushButton1);
            popup.button2_2 = PopupButton(window, "button2_2", popup.OnPushButton2);
            popup.button3_1 = PopupButton(window, "button3_1", popup.OnPushButton1);
            popup.button3_2 = PopupButton(window, "button3_2", popup.OnPushButton2);
            popup.button3_3 = PopupButton(window, "button3_3", popup.OnPushButton3);
            popup.closeIcon = Child(window, "closeIcon", typeof(Image), typeof(Button)).GetComponent<Button>();
            popup.closeIcon.onClick.AddListener(popup.OnPushCloseIcon);

            popup.nowLoading = Child(root, "nowLoading");
            popup.nowLoading.SetActive(false);
            popup.sceneLoading = Child(root, "sceneLoading");
            popup.sceneLoading.SetActive(false);

            // Tips shown while a scene loads: its own MenuBase panel with one window
            var tips = Child(popup.sceneLoading, "tipsPanel", typeof(DownloadTipsPanel)).GetComponent<DownloadTipsPanel>();
            var tipsWindow = Child(tips.gameObject, "TipsWindow");
            tips.parentObj = tips.gameObject;
            tips.objs = new[] { tipsWindow };
            tips.rightDownSideObjs = new GameObject[0];
            tips.mascotFace = Child(tipsWindow, "mascotFace", typeof(Image)).GetComponent<Image>();
            tips.faces = new Sprite[0];
            tips.title = Child(tipsWindow, "title", typeof(TextMeshProUGUI));
            tips.text = Child(tipsWindow, "text", typeof(TextMeshProUGUI));
            popup.tipsPanel = tips;

            Fill(popup);
            Fill(tips);
            return root;
        }

        /// <summary>A button with an Image and a "Text" label; a press calls the given handler, as its OnClick would.</summary>
        static Button PopupButton(GameObject parent, string name, UnityAction press)
        {
            var button = Child(parent, name, typeof(Image), typeof(Button)).GetComponent<Button>();
            Child(button.gameObject, "Text", typeof(TextMeshProUGUI));
            button.onClick.AddListener(press);
            return button;
        }
    }
}
