/*
 * A panel that shows a title and runs a callback when it finishes. Setup must be called before
 * OnCompleted for the callback to run.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Circle
{
    public class ScenarioMoveDemo : MonoBehaviour
    {
        public GameObject titleText;

        private Action onCompleted;

        public void Setup(string title, Action onCompleted)
        {
            titleText.GetComponent<TMPro.TextMeshProUGUI>().text = title;
            this.onCompleted = onCompleted;
        }

        public void Show ()
        {
            this.gameObject.SetActive(true);
        }

        public void Hide()
        {
            this.gameObject.SetActive(false);
        }

        public void OnCompleted()
        {
            if (onCompleted != null)
            {
                onCompleted();
                // Clearing the callback means a second OnCompleted call only hides the panel.
                onCompleted = null;
            }
            Hide();
        }
    }
}
