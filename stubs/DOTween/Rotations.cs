// Stand-in for more of DOTween's extension methods: rotations (DORotate, DOLocalRotate), a local
// path (DOLocalPath), SetRelative and Sequence.Insert.
using System.Linq;
using UnityEngine;

namespace DG.Tweening
{
    public static class RotationExtensions
    {
        /// <summary>
        /// This stub lerps raw Euler angles, so 350 to 10 turns back 340 degrees. DOTween's default
        /// mode takes the shorter way.
        /// </summary>
        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration)
        {
            return new Tweener(target, duration, () =>
            {
                var start = target.eulerAngles;
                return t => target.eulerAngles = Vector3.LerpUnclamped(start, endValue, t);
            });
        }

        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration)
        {
            Tweener tweener = null;
            tweener = new Tweener(target, duration, () =>
            {
                var start = target.localEulerAngles;
                var end = tweener.isRelative ? start + endValue : endValue;
                return t => target.localEulerAngles = Vector3.LerpUnclamped(start, end, t);
            });
            return tweener;
        }

        /// <summary>Moves the local position through the waypoints in turn, one equal share of the time each.</summary>
        public static Tweener DOLocalPath(this Transform target, Vector3[] path, float duration, PathType pathType = PathType.Linear, PathMode pathMode = PathMode.Full3D)
        {
            return new Tweener(target, duration, () =>
            {
                var points = new[] { target.localPosition }.Concat(path).ToArray();
                return t =>
                {
                    float f = Mathf.Clamp01(t) * (points.Length - 1);
                    int i = Mathf.Min((int)f, points.Length - 2);
                    target.localPosition = Vector3.LerpUnclamped(points[i], points[i + 1], f - i);
                };
            });
        }

        /// <summary>
        /// Here only DOLocalRotate reads this flag. DOTween applies it to any tweener.
        /// </summary>
        public static Tweener SetRelative(this Tweener t)
        {
            t.isRelative = true;
            return t;
        }

        public static Sequence Insert(this Sequence s, float atPosition, Tween t)
        {
            s.InsertAt(atPosition, t);
            return s;
        }
    }
}
