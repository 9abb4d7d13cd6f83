/*
 * Drives a yes/no skip popup through the ScenarioEventBasePopUp on the same object. Both buttons
 * are disabled while it animates in or out and are re-enabled in its completion callbacks. Closing
 * also hides the object and then runs the caller's optional callback.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Circle
{
    public class ScenarioEventSkipPopUp : MonoBehaviour
    {
        System.Action callbackClose;

        public GameObject objButtonYes;
        public GameObject objButtonNo;

        public ScenarioEventSkipPopUp() { }

        public void OpenSkipPopUp()
        {
            // Clicks are blocked until the open animation's callback re-enables the buttons.
            objButtonYes.GetComponent<Button>().enabled = false;
            objButtonNo.GetComponent<Button>().enabled = false;
            this.gameObject.SetActive(true);
            this.gameObject.GetComponent<ScenarioEventBasePopUp>().ShowPopup(() => {
                objButtonYes.GetComponent<Button>().enabled = true;
                objButtonNo.GetComponent<Button>().enabled = true;
            });
        }

        public void CloseSkipPopUp(System.Action callback = null)
        {
            objButtonYes.GetComponent<Button>().enabled = false;
            objButtonNo.GetComponent<Button>().enabled = false;
            // The close lambda reads this field rather than the parameter, so a second
            // CloseSkipPopUp call before the first finishes replaces the callback that will run.
            callbackClose = callback;
            this.gameObject.GetComponent<ScenarioEventBasePopUp>().ClosePopup(() => {
                objButtonYes.GetComponent<Button>().enabled = true;
                objButtonNo.GetComponent<Button>().enabled = true;
                this.gameObject.SetActive(false);
                if (callbackClose != null)
                {
                    callbackClose();
                }
            });
        }
    }
}
