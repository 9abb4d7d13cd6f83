/*
 * Makes one banner in a horizontally scrolling strip act as a button while the strip can still be
 * dragged. A press arms the banner and a release fires Town.ButtonBanner with the values from
 * SetBunnerButton, but starting a drag disarms it and hands the drag to the ScrollRect two levels
 * up. On drag end it picks the banner nearest the scroll position, steps one banner for a short
 * flick, wraps at the ends, and lets Town animate to it through bannerIndex and SetBannerMove.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Circle;

namespace Circle
{
    public class TownBannerClickAction : MonoBehaviour,
				IEventSystemHandler,
                IBeginDragHandler,
                IDragHandler,
                IEndDragHandler,
                IPointerDownHandler,
                IPointerUpHandler
    {
	    /// <summary>
	    /// Grandparent's ScrollRect, found in Start; every drag handler uses it, so they depend on
	    /// Start having run.
	    /// </summary>
	    private ScrollRect scrollRect;
        /// <summary>
        /// True only between a press and a release with no drag in between, so a drag never
        /// triggers the banner.
        /// </summary>
        private bool buttonFlag = false;
        private int sceneType = 0;
        private int sceneId = 0;
        private string sceneUrl;

        public readonly Vector3[] BannerPosition =
            new Vector3[] { new Vector3(360, 0.0f, 0.0f),
            new Vector3(120, 0.0f, 0.0f),
            new Vector3(-120.0f, 0.0f, 0.0f),
            new Vector3(-360.0f, 0.0f, 0.0f) };

        public void SetBunnerButton(int scene_type, int id, string url)
        {
            this.sceneType = scene_type;
            this.sceneId = id;
            this.sceneUrl = url;
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            this.buttonFlag = true;
            this.gameObject.GetComponent<Animator>().SetTrigger("Pressed");
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            if (this.buttonFlag) {
                this.buttonFlag = false;
                this.gameObject.GetComponent<Animator>().SetTrigger("Normal");

               // Town is looked up on the hierarchy root, so the banner must sit under the object
               // that carries Town.
               transform.root.GetComponent<Town>().ButtonBanner(this.sceneType, this.sceneId, this.sceneUrl);
            }
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
            this.buttonFlag = false;
            this.gameObject.GetComponent<Animator>().SetTrigger("Normal");
            // Drag events reach this handler instead of the ScrollRect, so each one is forwarded
            // by hand to keep the strip scrollable from a banner.
            this.scrollRect.OnBeginDrag(eventData);
        }

        public void OnDrag(PointerEventData eventData)
        {
            this.scrollRect.OnDrag(eventData);
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            //
            // 最も近い表示ボタンを検索
            //
            int numContent = this.scrollRect.content.childCount;
            float time = 1.0f;

            if (numContent > 2)
            {
                // Step size between banners in normalized scroll units: 4 banners give 1/3, so a
                // position of 0.4 rounds to 1 step, 0.333, and index 1. With 2 or fewer banners
                // the step stays 1.
                time = 1.0f / (float)(numContent - 1);
            }

            float valueClamped = Mathf.Clamp01(Mathf.RoundToInt(scrollRect.horizontalNormalizedPosition / time) * time);
            int index = Mathf.RoundToInt(valueClamped * (numContent - 1));

            // If snapping lands on the current banner, a last-frame horizontal movement of 3 or
            // more still moves one banner against the sign of delta.x: moving left (negative) goes
            // to the next index.
            if (this.gameObject.gameObject.transform.root.gameObject.GetComponent<Town>().bannerIndex == index)
            {
                Vector2 diff = eventData.delta;

                if (Mathf.Abs(diff.x) >= 3.0f)
                {
                    index += (int)Mathf.Sign(-eventData.delta.x);
                }
            }
            // Out-of-range steps wrap around: before the first banner goes to the last, past the
            // last goes to the first.
            if (index < 0)
            {
                index = numContent - 1;
            }
            if (index > numContent - 1)
            {
                index = 0;
            }

            this.gameObject.gameObject.transform.root.gameObject.GetComponent<Town>().bannerIndex = index;
            this.gameObject.gameObject.transform.root.gameObject.GetComponent<Town>().SetBannerMove();
        }

        // Start is called before the first frame update
        void Start()
    	{
            this.scrollRect = this.gameObject.gameObject.transform.parent.gameObject.transform.parent.gameObject.GetComponent<ScrollRect>();
        }

        // Update is called once per frame
        void Update()
        {

        }
    }
}
