// Stand-in for UnityEngine.EventSystems' pointer events: PointerEventData and the pointer and drag
// handler interfaces. With no screen to raycast, PointerInput stands in for the finger: it sends
// the events to the first object, from the given one up its parents, that handles them.
// RectTransformUtility maps a screen point to a rect's local space with no camera projection (a
// screen point is a world point, and local is taken from the rect's world position).
namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }

    public class PointerEventData
    {
        public enum InputButton { Left = 0, Right = 1, Middle = 2 }

        public PointerEventData(EventSystem eventSystem) { }
        public InputButton button;
        public Vector2 position;
        /// <summary>The move since the last event.</summary>
        public Vector2 delta;
        public Camera pressEventCamera;
    }

    public static class PointerInput
    {
        static T Handler<T>(GameObject target) where T : class, IEventSystemHandler
        {
            for (var t = target.transform; t != null; t = t.parent)
                foreach (var c in t.gameObject.GetComponents<Behaviour>())
                    if (c is T && c.isActiveAndEnabled)
                        return c as T;
            return null;
        }

        static PointerEventData Data(float dx, float dy = 0f, Vector2 position = default(Vector2)) { return new PointerEventData(EventSystem.current) { delta = new Vector2(dx, dy), position = position }; }

        /// <summary>A finger down and up on the object without moving: a click.</summary>
        public static void Tap(GameObject target)
        {
            var down = Handler<IPointerDownHandler>(target);
            if (down != null) down.OnPointerDown(Data(0f));
            var up = Handler<IPointerUpHandler>(target);
            if (up != null) up.OnPointerUp(Data(0f));
            var click = Handler<IPointerClickHandler>(target);
            if (click != null) click.OnPointerClick(Data(0f));
        }

        /// <summary>A finger down on the object at the screen origin, dragged dx pixels across (and dy
        /// up) in four steps, then lifted: the end event is at (dx, dy) with the last step as delta.</summary>
        public static void Drag(GameObject target, float dx, float dy = 0f)
        {
            var down = Handler<IPointerDownHandler>(target);
            if (down != null) down.OnPointerDown(Data(0f));
            var begin = Handler<IBeginDragHandler>(target);
            if (begin != null) begin.OnBeginDrag(Data(dx / 4f, dy / 4f));
            var drag = Handler<IDragHandler>(target);
            for (int i = 1; i <= 4 && drag != null; i++)
                drag.OnDrag(Data(dx / 4f, dy / 4f, new Vector2(dx, dy) * (i / 4f)));
            var end = Handler<IEndDragHandler>(target);
            if (end != null) end.OnEndDrag(Data(dx / 4f, dy / 4f, new Vector2(dx, dy)));
            var up = Handler<IPointerUpHandler>(target);
            if (up != null) up.OnPointerUp(Data(0f, 0f, new Vector2(dx, dy)));
        }

        /// <summary>A finger down on the object and kept there (a long press until Release).</summary>
        public static void Press(GameObject target)
        {
            var down = Handler<IPointerDownHandler>(target);
            if (down != null) down.OnPointerDown(Data(0f));
        }

        /// <summary>The finger lifted from the object.</summary>
        public static void Release(GameObject target)
        {
            var up = Handler<IPointerUpHandler>(target);
            if (up != null) up.OnPointerUp(Data(0f));
        }
    }
}

namespace UnityEngine
{
    public static class RectTransformUtility
    {
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = screenPoint - (Vector2)rect.position;
            return true;
        }
    }
}
