// Stand-in for UnityEngine.UI's Selectable and Button (onClick as a UnityEvent, interactable) and
// UnityEngine's CanvasGroup. They hold their values; a press is onClick.Invoke().
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Selectable : Behaviour
    {
        public bool interactable { get; set; } = true;
        public bool IsInteractable() { return interactable && enabled; }
    }

    public class Button : Selectable, EventSystems.IPointerClickHandler
    {
        public class ButtonClickedEvent : UnityEvent { }

        public ButtonClickedEvent onClick = new ButtonClickedEvent();

        public void OnPointerClick(EventSystems.PointerEventData eventData) { if (IsInteractable()) onClick.Invoke(); }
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
