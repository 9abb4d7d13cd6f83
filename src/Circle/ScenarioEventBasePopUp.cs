/*
 * Popup base that activates its object, plays the inherited panel in or out animation, and runs an
 * optional caller callback from the OnEndInAnim and OnEndOutAnim hooks.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Circle
{
    public class ScenarioEventBasePopUp : MenuBase
    {
        System.Action callbackClose;
        System.Action callbackOpen;
        public ScenarioEventBasePopUp() { }

        public void ShowPopup(System.Action callback = null)
        {
            base.gameObject.SetActive(true);
            // A null argument clears any earlier open callback.
            callbackOpen = callback;
            this.PanelIn();
        }

        public void ClosePopup(System.Action callback = null)
        {
            callbackClose = callback;
            PanelOut(null);
        }

        protected override void OnEndInAnim()
        {
            if (callbackOpen != null)
            {
                callbackOpen();
            }
        }

        protected override void OnEndOutAnim()
        {
            // The close callback runs before the object is deactivated.
            if (callbackClose != null)
            {
                callbackClose();
            }
            base.gameObject.SetActive(false);
        }
    }
}
