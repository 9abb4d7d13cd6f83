/*
 * Shows a web view for a given URL inside the area of a layout rectangle, and removes it when the
 * panel closes. PanelIn opens the menu, activates the panel object and passes the rectangle's
 * local position and sizeDelta to the shared web view manager. PanelOut releases that web view
 * before running the base close.
 */
using Circle;
using UnityEngine;
using UnityEngine.UI;

namespace Circle
{
    public class DataBackupWebViewPanel : MenuBase
    {
        /// <summary>
        /// Webビュー表示エリアのサイズデータ
        /// </summary>
        public RectTransform webViewRect;

        // Use this for initialization
        void Awake()
        {

        }

        // Use this for initialization
        void Start()
        {


        }

        /// <summary>
        /// 指定URLをWebView表示
        /// </summary>
        public void PanelIn(string url)
        {
            base.PanelIn();

            gameObject.GetComponent<Image>().gameObject.SetActive(true);

            var pos = this.webViewRect.localPosition;
            var x = pos.x;
            var y = webViewRect.localPosition.y;
            var size = webViewRect.sizeDelta;
            var w = size.x;
            var h = webViewRect.sizeDelta.y;

            GameManager.Instance.webViewManager.OpenUrl(url, x, y, w, h);
        }

        /// <summary>
        /// WebView表示終了
        /// </summary>
        public void PanelOut()
        {
            // The web view is released first, while the panel is still open, and only then is the
            // menu closed and hidden.
            GameManager.Instance.webViewManager.Release();
           
            base.PanelOut();
            gameObject.GetComponent<Image>().gameObject.SetActive(false);
        }

        /// <summary>
        /// 閉じるボタン押下
        /// </summary>
        public void OnClickCloseButton()
        {
            PanelOut();
        }
    }
}
