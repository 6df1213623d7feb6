// Stand-in for the DOTween tweening library (DG.Tweening): tweens advance with the engine's clock
// through a hidden DOTween component, apply their values, and honour delays, eases, loops,
// sequences, callbacks and Kill as the library documents.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    /// <summary>
    /// Only some of DOTween's eases are defined in this stub; the library has many more, such as
    /// the In, Out and InOut forms of each curve and the Elastic eases.
    /// </summary>
    public enum Ease
    {
        Unset, Linear, InSine, InOutSine, OutQuad, InOutQuad, InCubic, OutCubic,
        OutExpo, InOutCirc,
        InOutBack, InBounce, OutBounce, InOutBounce
    }
    public enum LoopType { Restart, Yoyo, Incremental }
    public enum PathType { Linear, CatmullRom }
    public enum PathMode { Ignore, Full3D }
    public enum RotateMode { Fast }

    public static class EaseFunctions
    {
        const float Back = 1.70158f;
        public static float Evaluate(Ease ease, float t)
        {
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.InSine: return 1 - Mathf.Cos(t * Mathf.PI / 2);
                case Ease.InOutSine: return -(Mathf.Cos(Mathf.PI * t) - 1) / 2;
                case Ease.Unset:
                case Ease.OutQuad: return 1 - (1 - t) * (1 - t);
                case Ease.InOutQuad: return t < 0.5f ? 2 * t * t : 1 - Mathf.Pow(-2 * t + 2, 2) / 2;
                case Ease.InCubic: return t * t * t;
                case Ease.OutCubic: return 1 - Mathf.Pow(1 - t, 3);
                case Ease.OutExpo: return t == 1 ? 1 : 1 - Mathf.Pow(2, -10 * t);
                case Ease.InOutCirc: return t < 0.5f ? (1 - Mathf.Sqrt(1 - 4 * t * t)) / 2 : (Mathf.Sqrt(1 - Mathf.Pow(-2 * t + 2, 2)) + 1) / 2;
                case Ease.InOutBack: { float c2 = Back * 1.525f; return t < 0.5f ? (Mathf.Pow(2 * t, 2) * ((c2 + 1) * 2 * t - c2)) / 2 : (Mathf.Pow(2 * t - 2, 2) * ((c2 + 1) * (t * 2 - 2) + c2) + 2) / 2; }
                case Ease.InBounce: return 1 - Evaluate(Ease.OutBounce, 1 - t);
                case Ease.OutBounce:
                    if (t < 1 / 2.75f) return 7.5625f * t * t;
                    if (t < 2 / 2.75f) { t -= 1.5f / 2.75f; return 7.5625f * t * t + 0.75f; }
                    if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return 7.5625f * t * t + 0.9375f; }
                    t -= 2.625f / 2.75f; return 7.5625f * t * t + 0.984375f;
                case Ease.InOutBounce: return t < 0.5f ? (1 - Evaluate(Ease.OutBounce, 1 - 2 * t)) / 2 : (1 + Evaluate(Ease.OutBounce, 2 * t - 1)) / 2;
                default: return t;
            }
        }
    }

    /// <summary>A tween: time, delay, loops, ease and callbacks. Tweener and Sequence fill in what it moves.</summary>
    public abstract class Tween
    {
        public object target;
        internal float duration, delay, position, delayLeft;
        internal int loops = 1;
        internal LoopType loopType;
        internal Ease ease = DOTween.DefaultEaseType;
        internal AnimationCurve easeCurve;
        internal bool playing = true, started, complete, killed, autoKill = true;
        internal Sequence parent;
        public TweenCallback onStart, onUpdate, onComplete;
        public bool active => !killed;

        internal float FullDuration => loops < 0 ? float.PositiveInfinity : duration * loops;
        internal float Eased(float t)
        {
            if (easeCurve != null) return easeCurve.Evaluate(t);
            return EaseFunctions.Evaluate(ease, t);
        }
        internal virtual void Startup() { }
        /// <summary>Applies the state at time p within one loop (0..duration), loop index given.</summary>
        internal abstract void Apply(float p, int loop, bool forward);

        /// <summary>Moves the tween to an absolute time (without delay), applying values and firing callbacks.</summary>
        internal void Goto(float to)
        {
            if (!started) { started = true; Startup(); onStart?.Invoke(); }
            float full = FullDuration;
            if (to >= full) to = full;
            position = to;
            int loop = duration <= 0 ? 0 : (int)Math.Floor(to / duration);
            float local = duration <= 0 ? 1 : to - loop * duration;
            if (loops >= 0 && loop >= loops) { loop = loops - 1; local = duration; }
            if (duration <= 0) { loop = Math.Max(0, loops - 1); local = 0; }
            bool yoyoBack = loopType == LoopType.Yoyo && loop % 2 == 1;
            Apply(yoyoBack ? duration - local : local, loopType == LoopType.Incremental ? loop : 0, !yoyoBack);
            if (killed) return;
            onUpdate?.Invoke();
            if (!complete && to >= full)
            {
                complete = true;
                onComplete?.Invoke();
                if (autoKill && parent == null) Kill(this, false);
            }
        }

        internal void Advance(float dt)
        {
            if (killed || !playing || complete) return;
            if (target is UnityEngine.Object uo && uo == null) { Kill(this, false); return; }
            if (delayLeft > 0) { delayLeft -= dt; if (delayLeft > 0) return; dt = -delayLeft; delayLeft = 0; }
            Goto(position + dt);
        }

        internal static void Kill(Tween t, bool complete)
        {
            if (t.killed) return;
            if (complete && !t.complete) t.Goto(t.FullDuration);
            if (t.killed) return;
            t.killed = true;
            DOTween.active.Remove(t);
        }
    }

    public class Tweener : Tween
    {
        internal Action startup;
        internal Action<float, int> apply;
        internal override void Startup() => startup?.Invoke();
        internal override void Apply(float p, int loop, bool forward) => apply(duration <= 0 ? 1 : Eased(Mathf.Clamp01(p / duration)), loop);
    }

    public class Sequence : Tween
    {
        internal readonly List<(float at, Tween tween)> items = new List<(float, Tween)>();
        internal readonly List<(float at, TweenCallback cb)> callbacks = new List<(float, TweenCallback)>();
        internal float lastLocal = -1;
        internal float tail;
        internal override void Apply(float p, int loop, bool forward)
        {
            if (loop > 0 || (lastLocal > p && forward)) lastLocal = -1;
            foreach (var c in callbacks.ToList())
                if (c.at > lastLocal && c.at <= p + 1e-5f) { c.cb?.Invoke(); if (killed) return; }
            foreach (var it in items.ToList())
            {
                if (it.tween.killed) continue;
                if (p + 1e-5f < it.at) continue;
                if (it.tween.delayLeft > 0 && !it.tween.started) { it.tween.delayLeft = 0; }
                float local = Math.Min(p - it.at, it.tween.FullDuration);
                if (it.tween.complete && local >= it.tween.FullDuration) continue;
                it.tween.Goto(local);
                if (killed) return;
            }
            lastLocal = p;
        }
    }

    public class TweenParams
    {
        internal float delay; internal Ease ease = Ease.Unset; internal int loops = 1; internal LoopType loopType; internal TweenCallback onComplete, onStart;
        public TweenParams SetEase(Ease e) { ease = e; return this; }
        public TweenParams SetLoops(int l, LoopType t = LoopType.Restart) { loops = l; loopType = t; return this; }
        public TweenParams OnComplete(TweenCallback c) { onComplete = c; return this; }
        public TweenParams OnStart(TweenCallback c) { onStart = c; return this; }
    }

    /// <summary>The hidden component that advances every tween once a frame.</summary>
    public class DOTweenComponent : MonoBehaviour
    {
        void Update()
        {
            foreach (var t in DOTween.active.ToList())
                if (t.parent == null) t.Advance(Time.deltaTime);
        }
        internal IEnumerator WaitFor(Tween t) { while (t.active && !t.complete) yield return null; }
    }

    public static class DOTween
    {
        internal static readonly List<Tween> active = new List<Tween>();
        static DOTweenComponent component;
        internal const Ease DefaultEaseType = Ease.OutQuad;
        const bool DefaultAutoKill = true;
        static int tweenersCapacity = 200, sequencesCapacity = 50;

        internal static DOTweenComponent Component
        {
            get
            {
                if (component == null)
                {
                    var go = new GameObject("[DOTween]");
                    UnityEngine.Object.DontDestroyOnLoad(go);
                    component = go.AddComponent<DOTweenComponent>();
                }
                return component;
            }
        }

        internal static T Add<T>(T t, object target, float duration) where T : Tween
        {
            _ = Component;
            t.target = target; t.duration = duration; t.autoKill = DefaultAutoKill;
            active.Add(t);
            return t;
        }

        /// <summary>
        /// The capacities are only stored here and used nowhere, unlike DOTween, which takes them
        /// as the maximum number of tweeners and sequences it pools.
        /// </summary>
        public static void SetTweensCapacity(int tweeners, int sequences) { tweenersCapacity = tweeners; sequencesCapacity = sequences; }
        public static Sequence Sequence() => Add(new Sequence { ease = Ease.Linear }, null, 0);

        public static Tweener To(Func<float> getter, Action<float> setter, float end, float duration)
        {
            float start = 0;
            var t = new Tweener();
            t.startup = () => start = getter();
            t.apply = (e, loop) => setter(start + (end - start) * (e + loop));
            return Add(t, setter.Target, duration);
        }

        internal static Tweener Make<T>(Func<T> getter, Action<T> setter, T end, float duration, object target,
            Func<T, T, float, T> lerp, Func<T, T, T> add, Func<T, T, T> diff)
        {
            T start = default;
            var t = new Tweener();
            t.startup = () => start = getter();
            t.apply = (e, loop) =>
            {
                var baseStart = start;
                for (int i = 0; i < loop; i++) baseStart = add(baseStart, diff(start, end));
                setter(lerp(baseStart, add(baseStart, diff(start, end)), e));
            };
            return Add(t, target, duration);
        }

        /// <summary>
        /// Matches tweens only by their target in this stub, unlike DOTween, which kills the tweens
        /// whose id or target equals the argument.
        /// </summary>
        public static int Kill(object targetOrId, bool complete = false)
        {
            var list = active.Where(t => Equals(t.target, targetOrId)).ToList();
            foreach (var t in list) Tween.Kill(t, complete);
            return list.Count;
        }
        /// <summary>
        /// Like Kill, this checks only the target in this stub, while DOTween also checks tween
        /// ids.
        /// </summary>
        public static bool IsTweening(object targetOrId, bool alsoCheckIfIsPlaying = false) =>
            active.Any(t => Equals(t.target, targetOrId) && !t.complete && (!alsoCheckIfIsPlaying || t.playing));
    }
}

namespace DG.Tweening.Core
{
    /// <summary>
    /// Empty in this stub, while DOTween's TweenerCore holds the tween's getter, setter, start and
    /// end values and plugin options.
    /// </summary>
    public class TweenerCore<T1, T2, TPlugOptions> : Tweener where TPlugOptions : struct { }
}

namespace DG.Tweening.Plugins.Options
{
    public struct FloatOptions { }
}
