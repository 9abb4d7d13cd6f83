// Stand-in for UnityEngine.UI.ScrollRect: a horizontal scroll whose drag moves the normalized
// position by the drag's pixels over the content's width. Nothing is drawn.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ScrollRect : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        public RectTransform content;
        public float horizontalNormalizedPosition;

        public virtual void OnBeginDrag(PointerEventData eventData) { }

        public virtual void OnDrag(PointerEventData eventData)
        {
            horizontalNormalizedPosition = Mathf.Clamp01(horizontalNormalizedPosition - eventData.delta.x / Mathf.Max(1f, content.sizeDelta.x));
        }

        public virtual void OnEndDrag(PointerEventData eventData) { }
    }
}
