// Stand-in for DOTween (DG.Tweening): Tween, Tweener, Sequence, TweenCallback, Ease and the
// DOTween entry. Tweens advance on the frame loop (a hidden runner object kept across scene loads
// steps them by Time.deltaTime in its Update), wait out their delay, interpolate through their
// ease, and call OnUpdate each step and OnComplete at the end; a sequence plays what it holds one
// after another. Complete jumps to the end (callbacks included) and Kill stops without them.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    /// <summary>The eases the scripts name, and OutQuad, DOTween's default for a tween.</summary>
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);

    public enum LoopType { Restart, Yoyo }

    public enum PathType { Linear, CatmullRom }

    public enum PathMode { Ignore, Full3D, TopDown2D, Sidescroller2D }

    public enum Ease
    {
        Linear,
        OutQuad,
        InOutQuint,
        OutBack,
        InQuad,
        OutCubic,
        OutExpo,
        InBack,
        OutElastic,
    }

    public static class DOTween
    {
        /// <summary>A new empty sequence, playing from the next frame.</summary>
        public static Sequence Sequence()
        {
            var sequence = new Sequence();
            Play(sequence);
            return sequence;
        }

        /// <summary>Tweens a value through a getter and a setter.</summary>
        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return new Tweener(null, duration, () =>
            {
                float start = getter();
                return t => setter(start + (endValue - start) * t);
            });
        }

        /// <summary>Tweens an int through a getter and a setter.</summary>
        public static Tweener To(DOGetter<int> getter, DOSetter<int> setter, int endValue, float duration)
        {
            return new Tweener(null, duration, () =>
            {
                int start = getter();
                return t => setter((int)Math.Round(start + (endValue - start) * t));
            });
        }

        internal static void Play(Tween tween) { TweenRunner.Get().tweens.Add(tween); }

        internal static void Stop(Tween tween)
        {
            // No runner means none was ever made or Engine.Reset dropped it with its tweens.
            if (TweenRunner.current != null)
                TweenRunner.current.tweens.Remove(tween);
        }

        internal static float Evaluate(Ease ease, float t)
        {
            switch (ease)
            {
            case Ease.OutQuad:
                return -t * (t - 2f);
            case Ease.InOutQuint:
                if (t < 0.5f)
                    return 16f * t * t * t * t * t;
                t -= 1f;
                return 16f * t * t * t * t * t + 1f;
            case Ease.OutBack:
                const float overshoot = 1.70158f;
                t -= 1f;
                return t * t * ((overshoot + 1f) * t + overshoot) + 1f;
            case Ease.InQuad:
                return t * t;
            case Ease.OutCubic:
                t -= 1f;
                return t * t * t + 1f;
            case Ease.OutExpo:
                return t >= 1f ? 1f : 1f - (float)Math.Pow(2, -10 * t);
            case Ease.InBack:
                return t * t * (2.70158f * t - 1.70158f);
            case Ease.OutElastic:
                return t <= 0f || t >= 1f ? t : (float)(Math.Pow(2, -10 * t) * Math.Sin((t * 10 - 0.75) * 2 * Math.PI / 3) + 1);
            default:
                return t;
            }
        }
    }

    /// <summary>The hidden object whose Update steps every playing tween once per frame.</summary>
    internal sealed class TweenRunner : MonoBehaviour
    {
        internal static TweenRunner current;
        internal readonly List<Tween> tweens = new List<Tween>();

        internal static TweenRunner Get()
        {
            // Unity's fake null: true again once Engine.Reset has destroyed the runner.
            if (current == null)
            {
                var go = new GameObject("[DOTween]");
                DontDestroyOnLoad(go);
                current = go.AddComponent<TweenRunner>();
            }
            return current;
        }

        void Update()
        {
            foreach (var tween in tweens.ToList())
                if (tween.IsPlaying)
                    tween.Step(Time.deltaTime);
            tweens.RemoveAll(t => !t.IsPlaying);
        }
    }

    public abstract class Tween
    {
        internal float delay;
        internal Ease ease;
        internal TweenCallback onUpdate;
        internal TweenCallback onComplete;
        internal TweenCallback onStart;
        internal int loops = 1;
        internal LoopType loopType;
        bool started;
        /// <summary>The object the tween moves; a destroyed target kills the tween, as DOTween's safe mode does.</summary>
        internal UnityEngine.Object target;
        internal bool killed;
        internal bool completed;
        float elapsed;

        internal bool IsPlaying { get { return !killed && !completed; } }

        /// <summary>Length without the delay.</summary>
        internal abstract float Duration { get; }

        /// <summary>Length with the delay, as a sequence lays it out.</summary>
        internal float FullDuration { get { return delay + Duration; } }

        /// <summary>Sets the values for a position in 0..Duration, past the delay.</summary>
        internal abstract void Apply(float position);

        internal void Step(float delta)
        {
            if (!ReferenceEquals(target, null) && target == null)
            {
                Kill(false);
                return;
            }
            elapsed += delta;
            Goto(elapsed);
        }

        /// <summary>Moves to a time counted from the start of the delay; at the end it completes.</summary>
        internal void Goto(float time)
        {
            if (!IsPlaying || time < delay)
                return;
            if (!started)
            {
                started = true;
                if (onStart != null)
                    onStart();
            }
            // loops < 0 はいつまでも繰り返す。Yoyo は奇数回目を逆に戻る
            float total = time - delay;
            bool finished = loops >= 0 && total >= Duration * Math.Max(loops, 1);
            int cycle = 0;
            float position = Duration;
            if (finished)
                cycle = Math.Max(loops, 1) - 1;
            else if (Duration > 0f)
            {
                cycle = (int)(total / Duration);
                position = total - cycle * Duration;
            }
            if (loopType == LoopType.Yoyo && cycle % 2 == 1)
                position = Duration - position;
            float t = Duration > 0f ? position / Duration : 1f;
            Apply(Duration * DOTween.Evaluate(ease, t));
            if (onUpdate != null)
                onUpdate();
            if (finished)
            {
                completed = true;
                DOTween.Stop(this);
                if (onComplete != null)
                    onComplete();
            }
        }

        /// <summary>A yield instruction that waits until this tween completes or is killed.</summary>
        public CustomYieldInstruction WaitForCompletion() { return new WaitUntil(() => !IsPlaying); }

        public void Complete()
        {
            elapsed = FullDuration;
            Goto(elapsed);
        }

        /// <summary>Stops the tween where it is; with complete, it first jumps to the end.</summary>
        public void Kill(bool complete = false)
        {
            if (complete)
                Complete();
            killed = true;
            DOTween.Stop(this);
            var sequence = this as Sequence;
            if (sequence != null)
                sequence.KillItems();
        }
    }

    /// <summary>A tween of one value from where it is when its delay ends to a given end.</summary>
    public sealed class Tweener : Tween
    {
        readonly float duration;
        readonly Func<Action<float>> startup;
        Action<float> setter;
        /// <summary>From(): runs from the given end value back to where the target is.</summary>
        internal bool isFrom;
        /// <summary>SetRelative(): the end value is added to where the target is.</summary>
        internal bool isRelative;

        /// <param name="startup">Reads the start value and returns what sets the value for an eased 0..1.</param>
        internal Tweener(UnityEngine.Object target, float duration, Func<Action<float>> startup)
        {
            this.target = target;
            this.duration = duration;
            this.startup = startup;
            ease = Ease.OutQuad;
            DOTween.Play(this);
        }

        internal override float Duration { get { return duration; } }

        internal override void Apply(float position)
        {
            if (setter == null)
                setter = startup();
            setter(duration > 0f ? position / duration : 1f);
        }
    }

    /// <summary>Tweens and intervals played one after another; the tweens it holds are stepped by it alone.</summary>
    public sealed class Sequence : Tween
    {
        // A null tween is an interval of the given length; each item starts at its own time.
        readonly List<KeyValuePair<Tween, float>> items = new List<KeyValuePair<Tween, float>>();
        readonly List<float> starts = new List<float>();

        internal Sequence()
        {
            ease = Ease.Linear;
        }

        internal void Add(Tween tween, float interval, bool join = false)
        {
            if (tween != null)
                DOTween.Stop(tween);
            starts.Add(join && starts.Count > 0 ? starts[starts.Count - 1] : Duration);
            items.Add(new KeyValuePair<Tween, float>(tween, interval));
        }

        static float Length(KeyValuePair<Tween, float> item) { return item.Key == null ? item.Value : item.Key.FullDuration; }

        internal override float Duration { get { return items.Select((i, n) => starts[n] + Length(i)).DefaultIfEmpty(0f).Max(); } }

        internal override void Apply(float position)
        {
            var list = items.ToList();
            for (int n = 0; n < list.Count; n++)
            {
                if (position < starts[n])
                    break;
                if (list[n].Key != null)
                    list[n].Key.Goto(position - starts[n]);
            }
        }

        /// <summary>Places a tween at a given time, beside what is already there.</summary>
        internal void InsertAt(float time, Tween tween)
        {
            DOTween.Stop(tween);
            starts.Add(time);
            items.Add(new KeyValuePair<Tween, float>(tween, 0f));
        }

        internal void KillItems()
        {
            foreach (var item in items)
                if (item.Key != null)
                    item.Key.killed = true;
        }
    }
}
