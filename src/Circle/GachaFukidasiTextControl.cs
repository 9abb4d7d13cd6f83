/*
 * Places and fills a TextMeshPro UGUI label. Setup looks up the string for an enum value in the
 * inspector texts array and writes it through SetLabelText. SetTargetPos moves the label's
 * RectTransform to a world position, such as the one GachaFukidasiControl.TextCenterPos returns.
 * Both components are fetched with GetComponent on first use and then cached.
 */
using UnityEngine;

namespace Circle
{
    public class GachaFukidasiTextControl : MonoBehaviour
    {
        TMPro.TextMeshProUGUI cachedLabelText = null;
        RectTransform cachedRectTransform = null;

        public string[] texts = new string[3];

        /// <summary>
        /// Localized Label テキストを取得
        /// </summary>
        TMPro.TextMeshProUGUI CachedLabelText
        {
            get
            {
                if (cachedLabelText == null)
                {
                    cachedLabelText = GetComponent<TMPro.TextMeshProUGUI>();
                }
                return cachedLabelText;
            }
        }

        RectTransform CachedRectTransform
        {
            get
            {
                if (cachedRectTransform == null)
                {
                    cachedRectTransform = GetComponent<RectTransform>();
                }
                return cachedRectTransform;
            }
        }

        public void Setup(GachaShowAnimation.Fukidashi type)
        {
            // Indexed by the enum value just as GachaFukidasiControl indexes its sprites, so the
            // value 1 picks texts[1]; the two arrays must stay in the same order.
            SetLabelText(texts[(int)type]);
        }

        /// <summary>
        /// テキストワールド座標を設定
        /// </summary>
        public void SetTargetPos(Vector3 worldTargetPos)
        {
            // Sets the world position, not anchoredPosition, so the caller passes world units.
            CachedRectTransform.position = worldTargetPos;
            return;
        }

        /// <summary>
        /// 表示
        /// </summary>
        public void ShowPanel()
        {
            gameObject.SetActive(true);
            return;
        }

        /// <summary>
        /// 非表示
        /// </summary>
        public void HidePanel()
        {
            gameObject.SetActive(false);
            return;
        }

        /// <summary>
        /// ラベル文言を変更する
        /// </summary>
        public void SetLabelText(string text)
        {
            // Without a TextMeshProUGUI the text is dropped with no warning, and the getter
            // repeats its lookup on each call.
            if (CachedLabelText != null)
            {
                CachedLabelText.text = text;
            }
        }
    }
}
