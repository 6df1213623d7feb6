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
    public delegate void TweenCallback<in T>(T value);

    public enum Ease
    {
        Unset, Linear, InSine, OutSine, InOutSine, InQuad, OutQuad, InOutQuad, InCubic, OutCubic, InOutCubic, InQuart, OutQuart, InOutQuart,
        InQuint, OutQuint, InOutQuint, InExpo, OutExpo, InOutExpo, InCirc, OutCirc, InOutCirc, InElastic, OutElastic, InOutElastic,
        InBack, OutBack, InOutBack, InBounce, OutBounce, InOutBounce, Flash, InFlash, OutFlash, InOutFlash, INTERNAL_Zero, INTERNAL_Custom
    }
    public enum LoopType { Restart, Yoyo, Incremental }
    public enum PathType { Linear, CatmullRom, CubicBezier }
    public enum PathMode { Ignore, Full3D, TopDown2D, Sidescroller2D }
    public enum RotateMode { Fast, FastBeyond360, WorldAxisAdd, LocalAxisAdd }
    public enum UpdateType { Normal, Late, Fixed, Manual }
    public enum ScrambleMode { None, All, Uppercase, Lowercase, Numerals, Custom }
    public enum AutoPlay { None, AutoPlaySequences, AutoPlayTweeners, All }
    public enum LogBehaviour { Default, Verbose, ErrorsOnly }

    public static class EaseFunctions
    {
        const float Back = 1.70158f;
        public static float Evaluate(Ease ease, float t)
        {
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.InSine: return 1 - Mathf.Cos(t * Mathf.PI / 2);
                case Ease.OutSine: return Mathf.Sin(t * Mathf.PI / 2);
                case Ease.InOutSine: return -(Mathf.Cos(Mathf.PI * t) - 1) / 2;
                case Ease.InQuad: return t * t;
                case Ease.Unset:
                case Ease.OutQuad: return 1 - (1 - t) * (1 - t);
                case Ease.InOutQuad: return t < 0.5f ? 2 * t * t : 1 - Mathf.Pow(-2 * t + 2, 2) / 2;
                case Ease.InCubic: return t * t * t;
                case Ease.OutCubic: return 1 - Mathf.Pow(1 - t, 3);
                case Ease.InOutCubic: return t < 0.5f ? 4 * t * t * t : 1 - Mathf.Pow(-2 * t + 2, 3) / 2;
                case Ease.InQuart: return t * t * t * t;
                case Ease.OutQuart: return 1 - Mathf.Pow(1 - t, 4);
                case Ease.InOutQuart: return t < 0.5f ? 8 * t * t * t * t : 1 - Mathf.Pow(-2 * t + 2, 4) / 2;
                case Ease.InQuint: return t * t * t * t * t;
                case Ease.OutQuint: return 1 - Mathf.Pow(1 - t, 5);
                case Ease.InOutQuint: return t < 0.5f ? 16 * t * t * t * t * t : 1 - Mathf.Pow(-2 * t + 2, 5) / 2;
                case Ease.InExpo: return t == 0 ? 0 : Mathf.Pow(2, 10 * t - 10);
                case Ease.OutExpo: return t == 1 ? 1 : 1 - Mathf.Pow(2, -10 * t);
                case Ease.InOutExpo: return t == 0 ? 0 : t == 1 ? 1 : t < 0.5f ? Mathf.Pow(2, 20 * t - 10) / 2 : (2 - Mathf.Pow(2, -20 * t + 10)) / 2;
                case Ease.InCirc: return 1 - Mathf.Sqrt(1 - t * t);
                case Ease.OutCirc: return Mathf.Sqrt(1 - (t - 1) * (t - 1));
                case Ease.InOutCirc: return t < 0.5f ? (1 - Mathf.Sqrt(1 - 4 * t * t)) / 2 : (Mathf.Sqrt(1 - Mathf.Pow(-2 * t + 2, 2)) + 1) / 2;
                case Ease.InBack: return (Back + 1) * t * t * t - Back * t * t;
                case Ease.OutBack: return 1 + (Back + 1) * Mathf.Pow(t - 1, 3) + Back * Mathf.Pow(t - 1, 2);
                case Ease.InOutBack: { float c2 = Back * 1.525f; return t < 0.5f ? (Mathf.Pow(2 * t, 2) * ((c2 + 1) * 2 * t - c2)) / 2 : (Mathf.Pow(2 * t - 2, 2) * ((c2 + 1) * (t * 2 - 2) + c2) + 2) / 2; }
                case Ease.InElastic: return t == 0 ? 0 : t == 1 ? 1 : -Mathf.Pow(2, 10 * t - 10) * Mathf.Sin((t * 10 - 10.75f) * (2 * Mathf.PI / 3));
                case Ease.OutElastic: return t == 0 ? 0 : t == 1 ? 1 : Mathf.Pow(2, -10 * t) * Mathf.Sin((t * 10 - 0.75f) * (2 * Mathf.PI / 3)) + 1;
                case Ease.InOutElastic: return t < 0.5f ? Evaluate(Ease.InElastic, t * 2) / 2 : 0.5f + Evaluate(Ease.OutElastic, t * 2 - 1) / 2;
                case Ease.InBounce: return 1 - Evaluate(Ease.OutBounce, 1 - t);
                case Ease.OutBounce:
                    if (t < 1 / 2.75f) return 7.5625f * t * t;
                    if (t < 2 / 2.75f) { t -= 1.5f / 2.75f; return 7.5625f * t * t + 0.75f; }
                    if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return 7.5625f * t * t + 0.9375f; }
                    t -= 2.625f / 2.75f; return 7.5625f * t * t + 0.984375f;
                case Ease.InOutBounce: return t < 0.5f ? (1 - Evaluate(Ease.OutBounce, 1 - 2 * t)) / 2 : (1 + Evaluate(Ease.OutBounce, 2 * t - 1)) / 2;
                case Ease.INTERNAL_Zero: return t < 1 ? 0 : 1;
                default: return t;
            }
        }
    }

    /// <summary>A tween: time, delay, loops, ease and callbacks. Tweener and Sequence fill in what it moves.</summary>
    public abstract class Tween
    {
        public object target;
        public object id;
        public float timeScale = 1f;
        public bool isRelative, isBackwards;
        internal float duration, delay, position, delayLeft;
        internal int loops = 1, completedLoops;
        internal LoopType loopType;
        internal Ease ease = DOTween.defaultEaseType;
        internal AnimationCurve easeCurve;
        internal bool playing = true, started, complete, killed, autoKill = true, independentUpdate, speedBased;
        internal Sequence parent;
        public TweenCallback onStart, onPlay, onUpdate, onComplete, onKill, onStepComplete, onPause, onRewind;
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
            if (!started) { started = true; Startup(); onStart?.Invoke(); onPlay?.Invoke(); }
            float full = FullDuration;
            if (to >= full) to = full;
            position = to;
            int loop = duration <= 0 ? 0 : (int)Math.Floor(to / duration);
            float local = duration <= 0 ? 1 : to - loop * duration;
            if (loops >= 0 && loop >= loops) { loop = loops - 1; local = duration; }
            if (duration <= 0) { loop = Math.Max(0, loops - 1); local = 0; }
            while (completedLoops < loop) { completedLoops++; onStepComplete?.Invoke(); if (killed) return; }
            bool yoyoBack = loopType == LoopType.Yoyo && loop % 2 == 1;
            Apply(yoyoBack ? duration - local : local, loopType == LoopType.Incremental ? loop : 0, !yoyoBack);
            if (killed) return;
            onUpdate?.Invoke();
            if (!complete && to >= full)
            {
                complete = true;
                if (loops > 0 && completedLoops < loops) { completedLoops = loops; onStepComplete?.Invoke(); }
                onComplete?.Invoke();
                if (autoKill && parent == null) Kill(this, false);
            }
        }

        internal void Advance(float dt)
        {
            if (killed || !playing || complete) return;
            if (target is UnityEngine.Object uo && uo == null) { Kill(this, false); return; }
            if (delayLeft > 0) { delayLeft -= dt; if (delayLeft > 0) return; dt = -delayLeft; delayLeft = 0; }
            if (speedBased && !started) { Goto(0); }
            Goto(position + dt * timeScale);
        }

        internal static void Kill(Tween t, bool complete)
        {
            if (t.killed) return;
            if (complete && !t.complete) t.Goto(t.FullDuration);
            if (t.killed) return;
            t.killed = true;
            DOTween.active.Remove(t);
            t.onKill?.Invoke();
        }
    }

    public class Tweener : Tween
    {
        internal Action startup;
        internal Action<float, int> apply;
        internal Action<float> changeEnd;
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
        public static readonly TweenParams Params = new TweenParams();
        internal float delay; internal Ease ease = Ease.Unset; internal int loops = 1; internal LoopType loopType; internal TweenCallback onComplete, onStart, onUpdate;
        internal bool relative; internal object id;
        public TweenParams Clear() { delay = 0; ease = Ease.Unset; loops = 1; onComplete = onStart = onUpdate = null; relative = false; id = null; return this; }
        public TweenParams SetDelay(float d) { delay = d; return this; }
        public TweenParams SetEase(Ease e) { ease = e; return this; }
        public TweenParams SetLoops(int l, LoopType t = LoopType.Restart) { loops = l; loopType = t; return this; }
        public TweenParams OnComplete(TweenCallback c) { onComplete = c; return this; }
        public TweenParams OnStart(TweenCallback c) { onStart = c; return this; }
        public TweenParams OnUpdate(TweenCallback c) { onUpdate = c; return this; }
        public TweenParams SetRelative(bool r = true) { relative = r; return this; }
        public TweenParams SetId(object i) { id = i; return this; }
    }

    /// <summary>The hidden component that advances every tween once a frame.</summary>
    public class DOTweenComponent : MonoBehaviour
    {
        void Update()
        {
            foreach (var t in DOTween.active.ToList())
                if (t.parent == null) t.Advance(t.independentUpdate ? Time.unscaledDeltaTime : Time.deltaTime);
        }
        internal IEnumerator WaitFor(Tween t) { while (t.active && !t.complete) yield return null; }
    }

    public static class DOTween
    {
        internal static readonly List<Tween> active = new List<Tween>();
        static DOTweenComponent component;
        public static Ease defaultEaseType = Ease.OutQuad;
        public static bool defaultAutoKill = true;
        public static LoopType defaultLoopType = LoopType.Restart;
        public static bool useSafeMode = true;
        public static LogBehaviour logBehaviour;
        public static int maxActiveTweenersReached, maxActiveSequencesReached;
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
            t.target = target; t.duration = duration; t.autoKill = defaultAutoKill;
            active.Add(t);
            return t;
        }

        public static void Init() { _ = Component; }
        public static void SetTweensCapacity(int tweeners, int sequences) { tweenersCapacity = tweeners; sequencesCapacity = sequences; }
        public static Sequence Sequence() => Add(new Sequence { ease = Ease.Linear }, null, 0);
        public static Sequence Sequence(object target) => Add(new Sequence { ease = Ease.Linear }, target, 0);

        public static Tweener To(Func<float> getter, Action<float> setter, float end, float duration)
        {
            float start = 0;
            var t = new Tweener();
            t.startup = () => start = getter();
            t.apply = (e, loop) => setter(t.isRelative ? start + end * (e + loop) : start + (end - start) * (e + loop));
            t.changeEnd = v => end = v;
            return Add(t, setter.Target, duration);
        }
        public static Tweener To(Func<int> getter, Action<int> setter, int end, float duration) =>
            To(() => (float)getter(), v => setter((int)Math.Round(v)), end, duration);
        public static Tweener To(Func<Vector3> getter, Action<Vector3> setter, Vector3 end, float duration) =>
            Make(getter, setter, end, duration, setter.Target, Vector3.LerpUnclamped, (a, b) => a + b, (a, b) => b - a);
        public static Tweener To(Func<Vector2> getter, Action<Vector2> setter, Vector2 end, float duration) =>
            Make(getter, setter, end, duration, setter.Target, Vector2.LerpUnclamped, (a, b) => a + b, (a, b) => b - a);
        public static Tweener ToAlpha(Func<Color> getter, Action<Color> setter, float end, float duration) =>
            To(() => getter().a, a => { var c = getter(); c.a = a; setter(c); }, end, duration);

        internal static Tweener Make<T>(Func<T> getter, Action<T> setter, T end, float duration, object target,
            Func<T, T, float, T> lerp, Func<T, T, T> add, Func<T, T, T> diff)
        {
            T start = default;
            var t = new Tweener();
            t.startup = () => { start = getter(); if (t.isRelative) end = add(start, end); };
            t.apply = (e, loop) =>
            {
                var baseStart = start;
                for (int i = 0; i < loop; i++) baseStart = add(baseStart, diff(start, end));
                setter(lerp(baseStart, add(baseStart, diff(start, end)), e));
            };
            return Add(t, target, duration);
        }

        public static int Kill(object targetOrId, bool complete = false)
        {
            var list = active.Where(t => Equals(t.target, targetOrId) || Equals(t.id, targetOrId)).ToList();
            foreach (var t in list) Tween.Kill(t, complete);
            return list.Count;
        }
        public static int KillAll(bool complete = false) { var list = active.ToList(); foreach (var t in list) Tween.Kill(t, complete); return list.Count; }
        public static int Complete(object targetOrId) { var list = active.Where(t => Equals(t.target, targetOrId) || Equals(t.id, targetOrId)).ToList(); foreach (var t in list) t.Complete(); return list.Count; }
        public static int Pause(object targetOrId) { var list = active.Where(t => Equals(t.target, targetOrId) || Equals(t.id, targetOrId)).ToList(); foreach (var t in list) t.playing = false; return list.Count; }
        public static int Play(object targetOrId) { var list = active.Where(t => Equals(t.target, targetOrId) || Equals(t.id, targetOrId)).ToList(); foreach (var t in list) t.playing = true; return list.Count; }
        public static int PauseAll() { foreach (var t in active) t.playing = false; return active.Count; }
        public static int PlayAll() { foreach (var t in active) t.playing = true; return active.Count; }
        public static bool IsTweening(object targetOrId, bool alsoCheckIfIsPlaying = false) =>
            active.Any(t => (Equals(t.target, targetOrId) || Equals(t.id, targetOrId)) && !t.complete && (!alsoCheckIfIsPlaying || t.playing));
        public static int TotalPlayingTweens() => active.Count(t => t.playing);
        public static List<Tween> TweensByTarget(object target, bool playingOnly = false) => active.Where(t => Equals(t.target, target) && (!playingOnly || t.playing)).ToList();
    }

    public static class DOVirtual
    {
        public static Tween DelayedCall(float delay, TweenCallback callback, bool ignoreTimeScale = true)
        {
            var s = DOTween.Sequence();
            s.AppendInterval(delay).OnComplete(callback);
            s.independentUpdate = ignoreTimeScale;
            return s;
        }
        public static Tweener Float(float from, float to, float duration, TweenCallback<float> onUpdate)
        {
            float v = from;
            return DOTween.To(() => v, x => { v = x; onUpdate(x); }, to, duration);
        }
    }
}

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);
    public class TweenerCore<T1, T2, TPlugOptions> : Tweener where TPlugOptions : struct { }
    public class ABSSequentiable { }
}

namespace DG.Tweening.Plugins.Options
{
    public struct NoOptions { }
    public struct FloatOptions { }
    public struct VectorOptions { }
    public struct ColorOptions { }
    public struct PathOptions { }
    public struct QuaternionOptions { }
    public struct StringOptions { }
}

namespace DG.Tweening.Plugins
{
    public class PathPlugin { }
}
