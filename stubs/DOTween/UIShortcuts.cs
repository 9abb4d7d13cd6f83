// Stand-in for more of DOTween's extension methods: DOAnchorPos on a RectTransform, From and
// IsActive.
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class UIShortcutExtensions
    {
        /// <summary>Moves anchoredPosition to endValue (or, after From, from endValue back to where it is).</summary>
        public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration)
        {
            Tweener tweener = null;
            tweener = new Tweener(target, duration, () =>
            {
                var from = tweener.isFrom ? endValue : target.anchoredPosition;
                var to = tweener.isFrom ? target.anchoredPosition : endValue;
                return t => target.anchoredPosition = new Vector2(Mathf.LerpUnclamped(from.x, to.x, t), Mathf.LerpUnclamped(from.y, to.y, t));
            });
            return tweener;
        }

        public static Tweener From(this Tweener t)
        {
            t.isFrom = true;
            return t;
        }

        public static bool IsActive(this Tween t) { return t.IsPlaying; }
    }
}
