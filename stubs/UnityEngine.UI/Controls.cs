// Stand-in for UnityEngine.UI's Selectable and Button (onClick as a UnityEvent, interactable) and
// UnityEngine's CanvasGroup. They hold their values; a click on an active, interactable button
// invokes onClick.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : Behaviour
    {
        public bool interactable { get; set; } = true;
        public bool IsInteractable() { return interactable && enabled; }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        public class ButtonClickedEvent : UnityEvent { }

        public ButtonClickedEvent onClick = new ButtonClickedEvent();

        // PointerInput sends the click only to an active and enabled handler
        public void OnPointerClick(PointerEventData eventData)
        {
            if (IsInteractable())
                onClick.Invoke();
        }
    }
}

namespace UnityEngine
{
    public class CanvasGroup : Behaviour
    {
        public bool blocksRaycasts = true;
        public float alpha = 1f;
    }
}
