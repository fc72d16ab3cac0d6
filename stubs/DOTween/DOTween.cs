// Stand-in for the DOTween plug-in, which no registry serves here: a small tween engine written
// from the game's calls. Tweens advance every frame by deltaTime; a tween takes its start value
// when it starts (the frame after it is made, or when its sequence reaches it).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using DG.Tweening.Core;

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);
}

namespace DG.Tweening.Plugins.Options { internal static class Namespace { } }

namespace DG.Tweening
{
    public enum Ease { Unset, Linear, InSine, OutSine, InOutSine, InQuad, OutQuad, InOutQuad, InCubic, OutCubic, InQuint, OutQuint, InExpo, OutExpo, OutBack }
    public enum LoopType { Restart, Yoyo, Incremental }
    public enum PathType { Linear, CatmullRom }
    public enum PathMode { Ignore, Full3D, TopDown2D, Sidescroller2D }
    public enum RotateMode { Fast, FastBeyond360, WorldAxisAdd, LocalAxisAdd }
    public enum LogBehaviour { Default, Verbose, ErrorsOnly }
    public delegate void TweenCallback();

    public abstract class Tween
    {
        internal float duration, delay, position;
        internal int loops = 1;
        internal LoopType loopType;
        internal Ease ease = Ease.OutQuad;
        internal bool relative, started, killed, completed, playing = true;
        internal long bornFrame = Time.frameCount;
        internal TweenCallback onComplete;
        internal Sequence owner;
        internal UnityEngine.Object target;
        internal bool hasTarget;

        internal float FullDuration => loops < 0 ? float.PositiveInfinity : duration * loops;
        internal abstract void Startup();
        internal abstract void Apply(float eased, int loop);
        internal bool TargetGone => hasTarget && !target;

        /// <summary>Puts the tween at time p of its loops (p from its start, delay not included).</summary>
        internal void Goto(float p)
        {
            if (!started) { started = true; Startup(); }
            int loop;
            float t;
            if (duration <= 0) { loop = Math.Max(0, loops - 1); t = 1; }
            else if (p >= FullDuration) { loop = loops - 1; t = 1; }
            else { loop = (int)Math.Floor(p / duration); t = (p - loop * duration) / duration; }
            if (loopType == LoopType.Yoyo && loop % 2 == 1) t = 1 - t;
            Apply(DOTween.Evaluate(ease, t), loop);
        }

        internal void Complete()
        {
            completed = true;
            DOTween.Run(onComplete);
        }
    }

    public abstract class Tweener : Tween { }

    /// <summary>A tween between values of T, start + change * eased time, shifted by one change per incremental loop.</summary>
    internal sealed class ValueTweener<T> : Tweener
    {
        readonly Func<T> get;
        readonly Action<T> set;
        readonly Func<T, T, T> add, sub;
        readonly Func<T, float, T> scale;
        internal Func<T, T> adjustChange;
        internal T end, start, change;
        internal bool startGiven;

        public ValueTweener(Func<T> get, Action<T> set, T end, float duration, Func<T, T, T> add, Func<T, T, T> sub, Func<T, float, T> scale)
        {
            this.get = get; this.set = set; this.end = end; this.duration = duration; this.add = add; this.sub = sub; this.scale = scale;
        }

        internal Action onStartup;

        internal override void Startup()
        {
            onStartup?.Invoke();
            if (!startGiven) start = get();
            change = relative ? end : sub(end, start);
            if (adjustChange != null && !relative) change = adjustChange(change);
        }

        internal override void Apply(float eased, int loop)
        {
            T from = loopType == LoopType.Incremental ? add(start, scale(change, loop)) : start;
            set(add(from, scale(change, eased)));
        }
    }

    public sealed class Sequence : Tween
    {
        readonly List<(float at, Tween tween)> items = new List<(float, Tween)>();
        readonly List<(float at, TweenCallback callback)> callbacks = new List<(float, TweenCallback)>();
        float lastAppendAt, lastPlace = -1;

        internal Sequence() { ease = Ease.Linear; }

        internal void Add(float at, Tween t)
        {
            DOTween.active.Remove(t);
            t.owner = this;
            items.Add((at, t));
            duration = Math.Max(duration, at + t.delay + t.FullDuration);
        }
        internal void AddAppend(Tween t) { lastAppendAt = duration; Add(duration, t); }
        internal void AddJoin(Tween t) => Add(lastAppendAt, t);
        internal void AddCallback(TweenCallback c) => callbacks.Add((duration, c));
        internal void AddInterval(float d) => duration += d;

        internal override void Startup() { }

        internal override void Apply(float eased, int loop)
        {
            float place = eased * duration;
            foreach (var (at, t) in items)
            {
                if (t.killed || t.TargetGone) continue;
                float local = place - at - t.delay;
                if (local < 0 && !t.started) continue;
                t.Goto(Math.Max(0, Math.Min(local, t.FullDuration)));
                if (local >= t.FullDuration && !t.completed && loop % 2 == 0) t.Complete();
            }
            foreach (var (at, c) in callbacks)
                if (at > lastPlace && at <= place) DOTween.Run(c);
            lastPlace = place;
        }
    }

    public static class DOTween
    {
        internal static readonly List<Tween> active = new List<Tween>();

        static DOTween()
        {
            Engine.AfterUpdate += Update;
            Engine.OnReset += () => active.Clear();
        }

        /// <summary>
        /// Init ignores its arguments, does nothing here and returns nothing. DOTween's own Init
        /// sets up the engine with these settings and returns an object for chaining further
        /// settings.
        /// </summary>
        public static void Init(bool? recycleAllByDefault = null, bool? useSafeMode = null, LogBehaviour? logBehaviour = null) { }

        public static Tweener To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration) =>
            Add(Make(() => getter(), v => setter(v), endValue, duration), null);

        public static Sequence Sequence() => Add(new Sequence(), null);

        internal static T Add<T>(T t, UnityEngine.Object target) where T : Tween
        {
            t.target = target;
            t.hasTarget = !(target is null);
            active.Add(t);
            return t;
        }

        internal static ValueTweener<float> Make(Func<float> get, Action<float> set, float end, float d) =>
            new ValueTweener<float>(get, set, end, d, (a, b) => a + b, (a, b) => a - b, (a, f) => a * f);
        internal static ValueTweener<Vector3> Make(Func<Vector3> get, Action<Vector3> set, Vector3 end, float d) =>
            new ValueTweener<Vector3>(get, set, end, d, (a, b) => a + b, (a, b) => a - b, (a, f) => a * f);
        internal static ValueTweener<Color> Make(Func<Color> get, Action<Color> set, Color end, float d) =>
            new ValueTweener<Color>(get, set, end, d, (a, b) => new Color(a.r + b.r, a.g + b.g, a.b + b.b, a.a + b.a),
                (a, b) => new Color(a.r - b.r, a.g - b.g, a.b - b.b, a.a - b.a), (a, f) => new Color(a.r * f, a.g * f, a.b * f, a.a * f));

        internal static void Run(TweenCallback c)
        {
            try { c?.Invoke(); }
            catch (Exception e) { Engine.Log($"{e.GetType().Name}: {e.Message} (tween callback) {e.StackTrace?.Split('\n').FirstOrDefault()?.Trim()}"); }
        }

        static void Update()
        {
            float dt = Time.deltaTime;
            foreach (var t in active.ToArray())
            {
                if (t.killed || t.completed || !t.playing) continue;
                if (t.TargetGone) { t.killed = true; continue; }
                if (t.bornFrame == Time.frameCount) continue;
                t.position += dt;
                if (t.position < t.delay) continue;
                float p = t.position - t.delay;
                t.Goto(Math.Min(p, t.FullDuration));
                if (p >= t.FullDuration - 1e-5f && !t.killed) t.Complete();
            }
            active.RemoveAll(t => t.killed || t.completed);
        }

        internal static float Evaluate(Ease ease, float t)
        {
            const float c1 = 1.70158f;
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.InSine: return 1 - Mathf.Cos(t * Mathf.PI / 2);
                case Ease.OutSine: return Mathf.Sin(t * Mathf.PI / 2);
                case Ease.InOutSine: return -(Mathf.Cos(Mathf.PI * t) - 1) / 2;
                case Ease.InQuad: return t * t;
                case Ease.InOutQuad: return t < 0.5f ? 2 * t * t : 1 - (-2 * t + 2) * (-2 * t + 2) / 2;
                case Ease.InCubic: return t * t * t;
                case Ease.OutCubic: return 1 - Mathf.Pow(1 - t, 3);
                case Ease.InQuint: return Mathf.Pow(t, 5);
                case Ease.OutQuint: return 1 - Mathf.Pow(1 - t, 5);
                case Ease.InExpo: return t == 0 ? 0 : Mathf.Pow(2, 10 * t - 10);
                case Ease.OutExpo: return t == 1 ? 1 : 1 - Mathf.Pow(2, -10 * t);
                case Ease.OutBack: return 1 + (c1 + 1) * Mathf.Pow(t - 1, 3) + c1 * Mathf.Pow(t - 1, 2);
                default: return 1 - (1 - t) * (1 - t);
            }
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
        public static T SetLoops<T>(this T t, int loops, LoopType loopType = LoopType.Restart) where T : Tween
        {
            t.loops = loops == 0 ? 1 : loops;
            t.loopType = loopType;
            return t;
        }
        public static T SetRelative<T>(this T t, bool isRelative = true) where T : Tween { t.relative = isRelative; return t; }
        public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
        /// <summary>
        /// Only a Vector3 tweener takes the new start value here, and the tween is not rewound.
        /// Once the tween has started, change is not recomputed, so the end value moves with the
        /// new start. DOTween's ChangeStartValue accepts other value types and rewinds the tween to
        /// its new start.
        /// </summary>
        public static Tweener ChangeStartValue(this Tweener t, Vector3 newStartValue, float newDuration = -1)
        {
            if (t is ValueTweener<Vector3> v) { v.start = newStartValue; v.startGiven = true; }
            if (newDuration > 0) t.duration = newDuration;
            return t;
        }
        public static Sequence Append(this Sequence s, Tween t) { s.AddAppend(t); return s; }
        public static Sequence Join(this Sequence s, Tween t) { s.AddJoin(t); return s; }
        public static Sequence Insert(this Sequence s, float atPosition, Tween t) { s.Add(atPosition, t); return s; }
        public static Sequence AppendInterval(this Sequence s, float interval) { s.AddInterval(interval); return s; }
        public static Sequence AppendCallback(this Sequence s, TweenCallback callback) { s.AddCallback(callback); return s; }
    }

    public static class TweenExtensions
    {
        /// <summary>Accepts null, as the game calls it on tweens that may not exist yet.</summary>
        public static void Kill(this Tween t, bool complete = false)
        {
            if (t == null || t.killed) return;
            if (complete && !t.completed) { t.Goto(t.FullDuration); t.Complete(); }
            t.killed = true;
        }
        /// <summary>False once the tween is killed or has completed (tweens here are killed when they complete).</summary>
        public static bool IsActive(this Tween t) => t != null && !t.killed && !t.completed;
        public static T Play<T>(this T t) where T : Tween { if (t != null) t.playing = true; return t; }
        public static float Duration(this Tween t, bool includeLoops = true) => includeLoops ? t.FullDuration : t.duration;
    }
}
