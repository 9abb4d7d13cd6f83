// Stand-in for more of DOTween (not the real library): CanvasGroup.DOFade, DOScale to a uniform
// scale, DOKill of a target's tweens and a sequence's Play.
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ColorShortcutExtensions
    {
        /// <summary>Fades the group's alpha to endValue.</summary>
        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
        {
            return new Tweener(target, duration, () =>
            {
                var start = target.alpha;
                return t => target.alpha = start + (endValue - start) * t;
            });
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return target.DOScale(new Vector3(endValue, endValue, endValue), duration);
        }

        /// <summary>Kills every playing tween of this target; with complete, each first jumps to its end.</summary>
        public static int DOKill(this Component target, bool complete = false)
        {
            if (TweenRunner.current == null)
                return 0;
            var tweens = TweenRunner.current.tweens.Where(t => ReferenceEquals(t.target, target)).ToList();
            foreach (var tween in tweens)
                tween.Kill(complete);
            return tweens.Count;
        }

        /// <summary>Tweens play as soon as they are made; this only hands the tween back.</summary>
        public static T Play<T>(this T t) where T : Tween
        {
            return t;
        }
    }
}
