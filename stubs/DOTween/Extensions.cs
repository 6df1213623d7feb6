// Stand-in for DOTween's settings, control and shortcut extension methods (DG.Tweening).
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; t.easeCurve = null; return t; }
        public static T SetEase<T>(this T t, AnimationCurve curve) where T : Tween { t.easeCurve = curve; return t; }
        public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; t.delayLeft = delay; return t; }
        public static T SetAs<T>(this T t, TweenParams p) where T : Tween
        {
            if (p == null) return t;
            if (p.ease != Ease.Unset) t.ease = p.ease;
            t.loops = p.loops; t.loopType = p.loopType; t.SetDelay(p.delay);
            if (p.onComplete != null) t.onComplete = p.onComplete;
            if (p.onStart != null) t.onStart = p.onStart;
            return t;
        }
        public static T SetTarget<T>(this T t, object target) where T : Tween { t.target = target; return t; }
        public static T OnStart<T>(this T t, TweenCallback cb) where T : Tween { t.onStart = cb; return t; }
        public static T OnUpdate<T>(this T t, TweenCallback cb) where T : Tween { t.onUpdate = cb; return t; }
        public static T OnComplete<T>(this T t, TweenCallback cb) where T : Tween { t.onComplete = cb; return t; }
        public static Tweener From(this Tweener t) => t.From(false);
        /// <summary>
        /// isRelative is ignored here, and the tween only plays its ease backwards from the end
        /// value. In DOTween, true makes the from value an offset from the current one.
        /// </summary>
        public static Tweener From(this Tweener t, bool isRelative)
        {
            var su = t.startup; var ap = t.apply;
            t.startup = () => { su?.Invoke(); };
            t.apply = (e, loop) => ap(1 - e, loop);
            return t;
        }

        static float Place(Sequence s, Tween t, float at)
        {
            DOTween.active.Remove(t);
            t.parent = s;
            float start = at + t.delay;
            t.delayLeft = 0;
            s.items.Add((start, t));
            s.duration = Math.Max(s.duration, start + t.FullDuration);
            return start;
        }
        public static Sequence Append(this Sequence s, Tween t) { float at = s.duration; s.tail = at; Place(s, t, at); return s; }
        public static Sequence Join(this Sequence s, Tween t) { Place(s, t, s.tail); return s; }
        public static Sequence AppendInterval(this Sequence s, float interval) { s.tail = s.duration; s.duration += interval; return s; }
        public static Sequence AppendCallback(this Sequence s, TweenCallback cb) { s.callbacks.Add((s.duration, cb)); return s; }
    }

    public static class TweenExtensions
    {
        public static void Kill(this Tween t, bool complete = false)
        {
            if (t == null) return;
            if (t is Sequence s) foreach (var it in s.items) Tween.Kill(it.tween, false);
            Tween.Kill(t, complete);
        }
        public static void Complete(this Tween t) => t.Complete(false);
        public static void Complete(this Tween t, bool withCallbacks)
        {
            if (t == null || t.killed || t.complete) return;
            t.delayLeft = 0;
            t.Goto(t.FullDuration);
        }
        public static T Play<T>(this T t) where T : Tween { if (t != null) { t.playing = true; } return t; }
        public static bool IsActive(this Tween t) => t != null && !t.killed;
        public static bool IsPlaying(this Tween t) => t != null && !t.killed && t.playing && !t.complete;
        /// <summary>
        /// includeLoops is ignored, so the result always covers all loops. DOTween gives the share
        /// of the current loop when it is false.
        /// </summary>
        public static float ElapsedPercentage(this Tween t, bool includeLoops = true) => t.FullDuration > 0 ? t.position / t.FullDuration : 1;
        public static YieldInstruction WaitForCompletion(this Tween t) => DOTween.Component.StartCoroutine(DOTween.Component.WaitFor(t));
    }

    public static class ShortcutExtensions
    {
        static Tweener V3(Func<Vector3> g, Action<Vector3> s, Vector3 end, float d, object target) =>
            DOTween.Make(g, s, end, d, target, Vector3.LerpUnclamped, (a, b) => a + b, (a, b) => b - a);
        static Tweener F(Func<float> g, Action<float> s, float end, float d, object target) { var t = DOTween.To(g, s, end, d); t.target = target; return t; }
        static Tweener C(Func<Color> g, Action<Color> s, Color end, float d, object target) =>
            DOTween.Make(g, s, end, d, target, (a, b, e) => new Color(a.r + (b.r - a.r) * e, a.g + (b.g - a.g) * e, a.b + (b.b - a.b) * e, a.a + (b.a - a.a) * e), (a, b) => a + b, (a, b) => b - a);
        static Color Fade(Color c, float a) { c.a = a; return c; }

        /// <summary>
        /// snapping is ignored in these shortcuts. In DOTween it rounds each animated value to a
        /// whole number.
        /// </summary>
        public static Tweener DOMove(this Transform t, Vector3 end, float d, bool snapping = false) => V3(() => t.position, v => t.position = v, end, d, t);
        public static Tweener DOLocalMove(this Transform t, Vector3 end, float d, bool snapping = false) => V3(() => t.localPosition, v => t.localPosition = v, end, d, t);
        public static Tweener DOLocalMoveY(this Transform t, float end, float d, bool snapping = false) => F(() => t.localPosition.y, v => t.localPosition = new Vector3(t.localPosition.x, v, t.localPosition.z), end, d, t);
        public static Tweener DOLocalMoveZ(this Transform t, float end, float d, bool snapping = false) => F(() => t.localPosition.z, v => t.localPosition = new Vector3(t.localPosition.x, t.localPosition.y, v), end, d, t);
        public static Tweener DOScale(this Transform t, Vector3 end, float d) => V3(() => t.localScale, v => t.localScale = v, end, d, t);
        public static Tweener DOScale(this Transform t, float end, float d) => V3(() => t.localScale, v => t.localScale = v, new Vector3(end, end, end), d, t);
        /// <summary>
        /// mode is ignored and the Euler angles are lerped as plain numbers, so 350 to 10 turns
        /// through 340 degrees. DOTween's RotateMode.Fast takes the 20-degree shortest way.
        /// </summary>
        public static Tweener DORotate(this Transform t, Vector3 end, float d, RotateMode mode = RotateMode.Fast) => V3(() => t.eulerAngles, v => t.eulerAngles = v, end, d, t);
        /// <summary>
        /// elasticity is ignored. In DOTween it sets how far the punch swings past the start on the
        /// way back.
        /// </summary>
        public static Tweener DOPunchScale(this Transform t, Vector3 punch, float d, int vibrato = 10, float elasticity = 1f) => Punch(() => t.localScale, v => t.localScale = v, punch, d, vibrato, t);

        /// <summary>An oscillation around the start value that dies out and ends where it began.</summary>
        static Tweener Punch(Func<Vector3> g, Action<Vector3> s, Vector3 punch, float d, int vibrato, object target)
        {
            Vector3 start = default;
            var tw = new Tweener { ease = Ease.Linear };
            tw.startup = () => start = g();
            tw.apply = (e, loop) => s(e >= 1 ? start : start + punch * Mathf.Sin(e * Mathf.PI * Math.Max(1, vibrato) / 2f) * (1 - e));
            return DOTween.Add(tw, target, d).SetEase(Ease.Linear);
        }

        /// <summary>
        /// mode, resolution and gizmoColor are ignored. Only CatmullRom is curved, and any other
        /// path type is drawn as straight segments.
        /// </summary>
        public static Tweener DOPath(this Transform t, Vector3[] path, float d, PathType pathType = PathType.Linear, PathMode mode = PathMode.Full3D, int resolution = 10, Color? gizmoColor = null) =>
            Path(() => t.position, v => t.position = v, path, d, pathType, t);

        static Tweener Path(Func<Vector3> g, Action<Vector3> s, Vector3[] path, float d, PathType type, object target)
        {
            Vector3[] pts = null;
            var tw = new Tweener();
            tw.startup = () => pts = new[] { g() }.Concat(path).ToArray();
            tw.apply = (e, loop) =>
            {
                if (pts.Length == 1) { s(pts[0]); return; }
                float f = Mathf.Clamp01(e) * (pts.Length - 1);
                int i = Math.Min((int)f, pts.Length - 2);
                float u = f - i;
                if (type == PathType.CatmullRom)
                {
                    Vector3 p0 = pts[Math.Max(i - 1, 0)], p1 = pts[i], p2 = pts[i + 1], p3 = pts[Math.Min(i + 2, pts.Length - 1)];
                    s(0.5f * (2 * p1 + (-p0 + p2) * u + (2 * p0 - 5 * p1 + 4 * p2 - p3) * u * u + (-p0 + 3 * p1 - 3 * p2 + p3) * u * u * u));
                }
                else s(Vector3.LerpUnclamped(pts[i], pts[i + 1], u));
            };
            return DOTween.Add(tw, target, d);
        }

        public static int DOKill(this Component c, bool complete = false) => DOTween.Kill(c, complete);

        public static Tweener DOColor(this SpriteRenderer r, Color end, float d) => C(() => r.color, v => r.color = v, end, d, r);
        public static Tweener DOFade(this SpriteRenderer r, float end, float d) => F(() => r.color.a, a => r.color = Fade(r.color, a), end, d, r);

        // UI (DOTween's ShortcutExtensions46)
        public static Tweener DOFade(this CanvasGroup g, float end, float d) => F(() => g.alpha, v => g.alpha = v, end, d, g);
        public static Tweener DOFade(this Image g, float end, float d) => F(() => g.color.a, a => g.color = Fade(g.color, a), end, d, g);
    }
}
