// Stand-in for UnityEngine.UI's ScrollRect: it holds its scroll position (1 is the top of the
// content, 0 the bottom).
namespace UnityEngine.UI
{
    public class ScrollRect : Behaviour
    {
        public float verticalNormalizedPosition { get; set; }
        public RectTransform content;
    }
}
