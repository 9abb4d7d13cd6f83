// Stand-in for UnityEngine.UI.ScrollRect: it holds its scroll positions (vertical: 1 is the top of
// the content, 0 the bottom), and a horizontal drag moves the horizontal position by the drag's
// pixels over the content's width. Nothing is drawn.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ScrollRect : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        public RectTransform content;
        public float verticalNormalizedPosition { get; set; }
        public float horizontalNormalizedPosition;

        public virtual void OnBeginDrag(PointerEventData eventData) { }

        public virtual void OnDrag(PointerEventData eventData)
        {
            horizontalNormalizedPosition = Mathf.Clamp01(horizontalNormalizedPosition - eventData.delta.x / Mathf.Max(1f, content.sizeDelta.x));
        }

        public virtual void OnEndDrag(PointerEventData eventData) { }
    }
}
