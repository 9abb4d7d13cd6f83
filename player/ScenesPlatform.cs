// The platform services' objects of the first scene (billing, push notifications, the battery,
// deep-link invites), children of the GameController prefab, and the blank Title scene, where an invite is
// confirmed (as in the town).
using Circle;
using Circle.Common;
using Payment;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    public static partial class Scenes
    {
        static void PlatformManagers(GameObject prefab)
        {
            Child(prefab, "PaymentManager", typeof(PaymentManager));
            Child(prefab, "CircleNotification", typeof(CircleNotification));
            Child(prefab, "BatteryManager", typeof(BatteryManager));
            Child(prefab, "DeepLinkPopupManager", typeof(DeepLinkPopupHelper), typeof(DeepLinkPopupManager));

            // The SNS-invite notice: its own popup, animated by scale like the dialog
            var root = Root("DeepLinkNotice", typeof(DeepLinkNotice));
            var notice = root.GetComponent<DeepLinkNotice>();
            notice.blackBG = Child(root, "blackBG", typeof(Image));
            notice.blackBG.SetActive(false);
            notice.parentObj = Child(root, "Popup", typeof(CanvasGroup));
            var window = Child(notice.parentObj, "Window");
            notice.objs = new[] { window };
            notice.rightDownSideObjs = new GameObject[0];
            notice.inAnimMode = MenuBase.AnimMode.Scale;
            notice.outAnimMode = MenuBase.AnimMode.Scale;
            notice.windowImage = Child(window, "windowImage", typeof(Image));
            notice.popupTitle = Child(window, "popupTitle", typeof(TextMeshProUGUI));
            notice.popupText = Child(window, "popupText", typeof(TextMeshProUGUI));
            notice.closeIcon = Child(window, "closeIcon", typeof(Image), typeof(Button)).GetComponent<Button>();
            notice.closeIcon.onClick.AddListener(notice.OnPushCloseIcon);
            roots.Remove(root);
            root.transform.SetParent(prefab.transform, false);
            root.SetActive(true);
        }

        static void Title()
        {
        }
    }
}
