// Stand-in for DOTween's extension methods: the Transform shortcuts (DOLocalMove, DOScale, DOKill), the
// chained settings (SetDelay, SetEase, OnComplete, OnUpdate) and a sequence's Append and
// AppendInterval.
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

        /// <summary>Kills the playing tweens of this target; returns how many.</summary>
        public static int DOKill(this Component target, bool complete = false)
        {
            if (TweenRunner.current == null)
                return 0;
            var killed = TweenRunner.current.tweens.FindAll(t => ReferenceEquals(t.target, target));
            foreach (var t in killed)
                t.Kill(complete);
            return killed.Count;
        }
    }

    public static class TweenSettingsExtensions
    {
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
