// Stand-in for more of DOTween's extension methods: DOFade on an Image, DOAnchorPos on a
// RectTransform, DOLocalMoveX/Y, From, OnStart, SetLoops, Join, Play and IsActive.
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class UIShortcutExtensions
    {
        /// <summary>Fades the image's alpha to endValue.</summary>
        public static Tweener DOFade(this Image target, float endValue, float duration)
        {
            return new Tweener(target, duration, () =>
            {
                var start = target.color.a;
                return t => { var c = target.color; c.a = Mathf.LerpUnclamped(start, endValue, t); target.color = c; };
            });
        }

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

        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration)
        {
            return new Tweener(target, duration, () =>
            {
                var start = target.localPosition;
                return t => target.localPosition = new Vector3(Mathf.LerpUnclamped(start.x, endValue, t), target.localPosition.y, target.localPosition.z);
            });
        }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration)
        {
            return new Tweener(target, duration, () =>
            {
                var start = target.localPosition;
                return t => target.localPosition = new Vector3(target.localPosition.x, Mathf.LerpUnclamped(start.y, endValue, t), target.localPosition.z);
            });
        }

        public static Tweener From(this Tweener t)
        {
            t.isFrom = true;
            return t;
        }

        /// <summary>Called once when the tween starts moving.</summary>
        public static T OnStart<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onStart = action;
            return t;
        }

        /// <summary>Plays it that many times (-1: for ever), each from the start again.</summary>
        public static T SetLoops<T>(this T t, int loops) where T : Tween
        {
            t.loops = loops;
            return t;
        }

        /// <summary>Adds a tween that plays at the same time as the one added before it.</summary>
        public static Sequence Join(this Sequence s, Tween t)
        {
            s.Join(t);
            return s;
        }

        /// <summary>Tweens play from creation; this returns the tween.</summary>
        public static T Play<T>(this T t) where T : Tween { return t; }

        public static bool IsActive(this Tween t) { return t.IsPlaying; }
    }
}
