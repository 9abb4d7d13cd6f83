// Stand-in for DOTween's extension methods: the shortcuts (DOLocalMove, DOScale, DOLocalMoveX,
// Image.DOFade, TextMeshProUGUI.DOMaxVisibleCharacters), the
// chained settings (SetDelay, SetEase, OnComplete, OnUpdate) and a sequence's Append and
// AppendInterval.
using System.Linq;
using UnityEngine;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        /// <summary>Moves localPosition to endValue; with snapping, each step is rounded to whole units.</summary>
        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return new Tweener(target, duration, () =>
            {
                var start = target.localPosition;
                return t =>
                {
                    var value = Vector3.LerpUnclamped(start, endValue, t);
                    if (snapping)
                        value = new Vector3(Mathf.Round(value.x), Mathf.Round(value.y), Mathf.Round(value.z));
                    target.localPosition = value;
                };
            });
        }

        /// <summary>Scales localScale to endValue.</summary>
        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return new Tweener(target, duration, () =>
            {
                var start = target.localScale;
                return t => target.localScale = Vector3.LerpUnclamped(start, endValue, t);
            });
        }

        /// <summary>Moves localPosition.x to endValue.</summary>
        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return new Tweener(target, duration, () =>
            {
                var start = target.localPosition.x;
                return t =>
                {
                    var value = Mathf.LerpUnclamped(start, endValue, t);
                    target.localPosition = new Vector3(snapping ? Mathf.Round(value) : value, target.localPosition.y, target.localPosition.z);
                };
            });
        }

        /// <summary>Fades the image's alpha to endValue.</summary>
        public static Tweener DOFade(this UnityEngine.UI.Image target, float endValue, float duration)
        {
            return new Tweener(target, duration, () =>
            {
                var start = target.color.a;
                return t =>
                {
                    var color = target.color;
                    color.a = Mathf.LerpUnclamped(start, endValue, t);
                    target.color = color;
                };
            });
        }

        /// <summary>Shows the text's characters up to endValue (DOTween Pro's TextMesh Pro shortcut).</summary>
        public static Tweener DOMaxVisibleCharacters(this TMPro.TextMeshProUGUI target, int endValue, float duration)
        {
            return new Tweener(target, duration, () =>
            {
                var start = target.maxVisibleCharacters;
                return t => target.maxVisibleCharacters = (int)Mathf.Round(Mathf.LerpUnclamped(start, endValue, t));
            });
        }
    }

    public static class ShortcutExtensionsMore
    {
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return new Tweener(target, duration, () =>
            {
                var start = target.position;
                return t => target.position = Vector3.LerpUnclamped(start, endValue, t);
            });
        }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return new Tweener(target, duration, () =>
            {
                var start = target.localPosition;
                return t => target.localPosition = new Vector3(start.x, start.y + (endValue - start.y) * t, start.z);
            });
        }

        /// <summary>Moves through the waypoints in turn (straight between them), one equal share of the time each.</summary>
        public static Tweener DOPath(this Transform target, Vector3[] path, float duration, PathType pathType = PathType.Linear, PathMode pathMode = PathMode.Full3D, int resolution = 10)
        {
            return new Tweener(target, duration, () =>
            {
                var points = new[] { target.position }.Concat(path).ToArray();
                return t =>
                {
                    float f = Mathf.Clamp01(t) * (points.Length - 1);
                    int i = Mathf.Min((int)f, points.Length - 2);
                    target.position = Vector3.LerpUnclamped(points[i], points[i + 1], f - i);
                };
            });
        }

        /// <summary>Shakes the position by up to strength, vibrato times a second, fading out, and ends where it began.</summary>
        public static Tweener DOShakePosition(this Transform target, float duration, float strength = 1f, int vibrato = 10, float randomness = 90f, bool snapping = false, bool fadeOut = true)
        {
            var tween = new Tweener(target, duration, () =>
            {
                var start = target.localPosition;
                return t =>
                {
                    float power = t >= 1f ? 0f : strength * (fadeOut ? 1f - t : 1f);
                    target.localPosition = start + new Vector3(Random.Range(-power, power), Random.Range(-power, power), 0f);
                };
            });
            tween.ease = Ease.Linear;
            return tween;
        }

        public static Tweener DOFade(this UnityEngine.UI.Graphic target, float endValue, float duration)
        {
            return new Tweener(target, duration, () =>
            {
                var start = target.color.a;
                return t => { var c = target.color; c.a = start + (endValue - start) * t; target.color = c; };
            });
        }

        public static Tweener DOColor(this UnityEngine.UI.Graphic target, Color endValue, float duration)
        {
            return new Tweener(target, duration, () =>
            {
                var start = target.color;
                return t => target.color = Color.Lerp(start, endValue, t);
            });
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetLoops<T>(this T t, int loops, LoopType loopType = LoopType.Restart) where T : Tween
        {
            t.loops = loops;
            t.loopType = loopType;
            return t;
        }

        public static T OnStart<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onStart = action;
            return t;
        }

        public static Sequence Join(this Sequence s, Tween t)
        {
            s.Add(t, 0f, true);
            return s;
        }

        public static Sequence AppendCallback(this Sequence s, TweenCallback callback)
        {
            s.Add(new Tweener(null, 0f, () => p => { }).OnComplete(callback), 0f);
            return s;
        }

        /// <summary>Waits that many seconds before starting; in a sequence the delay is part of the tween's slot.</summary>
        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            t.delay = delay;
            return t;
        }

        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.ease = ease;
            return t;
        }

        /// <summary>Called once when the tween reaches its end (or is completed); replaces an earlier one.</summary>
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }

        /// <summary>Called after every step that moves the tween; replaces an earlier one.</summary>
        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onUpdate = action;
            return t;
        }

        /// <summary>Adds a tween after everything already in the sequence; from then on only the sequence steps it.</summary>
        public static Sequence Append(this Sequence s, Tween t)
        {
            s.Add(t, 0f);
            return s;
        }

        /// <summary>Adds a pause after everything already in the sequence.</summary>
        public static Sequence AppendInterval(this Sequence s, float interval)
        {
            s.Add(null, interval);
            return s;
        }
    }
}
