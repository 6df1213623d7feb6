// Stand-in for DOTween's settings, control and shortcut extension methods (DG.Tweening).
using System;
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; t.easeCurve = null; return t; }
        public static T SetEase<T>(this T t, Ease ease, float overshoot) where T : Tween => t.SetEase(ease);
        public static T SetEase<T>(this T t, AnimationCurve curve) where T : Tween { t.easeCurve = curve; return t; }
        public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; t.delayLeft = delay; return t; }
        public static T SetLoops<T>(this T t, int loops) where T : Tween { t.loops = loops == 0 ? 1 : loops; return t; }
        public static T SetLoops<T>(this T t, int loops, LoopType type) where T : Tween { t.loops = loops == 0 ? 1 : loops; t.loopType = type; return t; }
        public static T SetAutoKill<T>(this T t, bool autoKill = true) where T : Tween { t.autoKill = autoKill; return t; }
        public static T SetId<T>(this T t, object id) where T : Tween { t.id = id; return t; }
        public static T SetTarget<T>(this T t, object target) where T : Tween { t.target = target; return t; }
        public static T SetRelative<T>(this T t, bool relative = true) where T : Tween { t.isRelative = relative; return t; }
        public static T SetSpeedBased<T>(this T t, bool speedBased = true) where T : Tween { t.speedBased = speedBased; return t; }
        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween { t.independentUpdate = isIndependentUpdate; return t; }
        public static T SetUpdate<T>(this T t, UpdateType type, bool isIndependentUpdate = false) where T : Tween { t.independentUpdate = isIndependentUpdate; return t; }
        public static T SetRecyclable<T>(this T t, bool recyclable = true) where T : Tween => t;
        public static T SetAs<T>(this T t, Tween asTween) where T : Tween
        {
            t.ease = asTween.ease; t.easeCurve = asTween.easeCurve; t.loops = asTween.loops; t.loopType = asTween.loopType;
            t.SetDelay(asTween.delay); t.independentUpdate = asTween.independentUpdate; t.isRelative = asTween.isRelative;
            t.onStart = asTween.onStart; t.onUpdate = asTween.onUpdate; t.onComplete = asTween.onComplete; t.onKill = asTween.onKill;
            return t;
        }
        public static T SetAs<T>(this T t, TweenParams p) where T : Tween
        {
            if (p == null) return t;
            if (p.ease != Ease.Unset) t.ease = p.ease;
            t.loops = p.loops; t.loopType = p.loopType; t.SetDelay(p.delay); t.isRelative = p.relative;
            if (p.id != null) t.id = p.id;
            if (p.onComplete != null) t.onComplete = p.onComplete;
            if (p.onStart != null) t.onStart = p.onStart;
            if (p.onUpdate != null) t.onUpdate = p.onUpdate;
            return t;
        }
        public static T OnStart<T>(this T t, TweenCallback cb) where T : Tween { t.onStart = cb; return t; }
        public static T OnPlay<T>(this T t, TweenCallback cb) where T : Tween { t.onPlay = cb; return t; }
        public static T OnUpdate<T>(this T t, TweenCallback cb) where T : Tween { t.onUpdate = cb; return t; }
        public static T OnComplete<T>(this T t, TweenCallback cb) where T : Tween { t.onComplete = cb; return t; }
        public static T OnKill<T>(this T t, TweenCallback cb) where T : Tween { t.onKill = cb; return t; }
        public static T OnStepComplete<T>(this T t, TweenCallback cb) where T : Tween { t.onStepComplete = cb; return t; }
        public static T OnPause<T>(this T t, TweenCallback cb) where T : Tween { t.onPause = cb; return t; }
        public static T OnRewind<T>(this T t, TweenCallback cb) where T : Tween { t.onRewind = cb; return t; }
        public static Tweener From(this Tweener t) => t.From(false);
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
        public static Sequence Insert(this Sequence s, float at, Tween t) { Place(s, t, at); return s; }
        public static Sequence Prepend(this Sequence s, Tween t)
        {
            float shift = t.delay + t.FullDuration;
            for (int i = 0; i < s.items.Count; i++) s.items[i] = (s.items[i].at + shift, s.items[i].tween);
            for (int i = 0; i < s.callbacks.Count; i++) s.callbacks[i] = (s.callbacks[i].at + shift, s.callbacks[i].cb);
            s.duration += shift; s.tail += shift;
            Place(s, t, 0);
            return s;
        }
        public static Sequence AppendInterval(this Sequence s, float interval) { s.tail = s.duration; s.duration += interval; return s; }
        public static Sequence PrependInterval(this Sequence s, float interval)
        {
            for (int i = 0; i < s.items.Count; i++) s.items[i] = (s.items[i].at + interval, s.items[i].tween);
            for (int i = 0; i < s.callbacks.Count; i++) s.callbacks[i] = (s.callbacks[i].at + interval, s.callbacks[i].cb);
            s.duration += interval; s.tail += interval; return s;
        }
        public static Sequence AppendCallback(this Sequence s, TweenCallback cb) { s.callbacks.Add((s.duration, cb)); return s; }
        public static Sequence InsertCallback(this Sequence s, float at, TweenCallback cb) { s.callbacks.Add((at, cb)); s.duration = Math.Max(s.duration, at); return s; }
        public static Sequence PrependCallback(this Sequence s, TweenCallback cb) { s.callbacks.Add((0, cb)); return s; }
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
        public static T Pause<T>(this T t) where T : Tween { if (t != null && t.playing) { t.playing = false; t.onPause?.Invoke(); } return t; }
        public static void TogglePause(this Tween t) => t.playing = !t.playing;
        public static void Restart(this Tween t, bool includeDelay = true)
        {
            t.complete = false; t.position = 0; t.completedLoops = 0; t.delayLeft = includeDelay ? t.delay : 0; t.playing = true;
            if (t.started) t.Apply(0, 0, true);
            if (t is Sequence s) { s.lastLocal = -1; foreach (var it in s.items) it.tween.Restart(false); }
            if (!DOTween.active.Contains(t) && t.parent == null && !t.killed) DOTween.active.Add(t);
        }
        public static void Rewind(this Tween t, bool includeDelay = true) { t.Restart(includeDelay); t.playing = false; t.onRewind?.Invoke(); }
        public static void Goto(this Tween t, float to, bool andPlay = false) { t.Goto(to); t.playing = andPlay; }
        public static void PlayForward(this Tween t) => t.playing = true;
        public static bool IsActive(this Tween t) => t != null && !t.killed;
        public static bool IsPlaying(this Tween t) => t != null && !t.killed && t.playing && !t.complete;
        public static bool IsComplete(this Tween t) => t != null && t.complete;
        public static float Duration(this Tween t, bool includeLoops = true) => includeLoops ? t.FullDuration : t.duration;
        public static float Elapsed(this Tween t, bool includeLoops = true) => t.position;
        public static float ElapsedPercentage(this Tween t, bool includeLoops = true) => t.FullDuration > 0 ? t.position / t.FullDuration : 1;
        public static int CompletedLoops(this Tween t) => t.completedLoops;
        public static float Delay(this Tween t) => t.delay;
        public static YieldInstruction WaitForCompletion(this Tween t) => DOTween.Component.StartCoroutine(DOTween.Component.WaitFor(t));
        public static Tweener ChangeEndValue(this Tweener t, object newEnd, bool snapStartValue = false)
        {
            if (newEnd is float f) t.changeEnd?.Invoke(f);
            return t;
        }
    }

    public static class ShortcutExtensions
    {
        static Tweener V3(Func<Vector3> g, Action<Vector3> s, Vector3 end, float d, object target) =>
            DOTween.Make(g, s, end, d, target, Vector3.LerpUnclamped, (a, b) => a + b, (a, b) => b - a);
        static Tweener F(Func<float> g, Action<float> s, float end, float d, object target) { var t = DOTween.To(g, s, end, d); t.target = target; return t; }
        static Tweener C(Func<Color> g, Action<Color> s, Color end, float d, object target) =>
            DOTween.Make(g, s, end, d, target, (a, b, e) => new Color(a.r + (b.r - a.r) * e, a.g + (b.g - a.g) * e, a.b + (b.b - a.b) * e, a.a + (b.a - a.a) * e), (a, b) => a + b, (a, b) => b - a);
        static Color Fade(Color c, float a) { c.a = a; return c; }

        public static Tweener DOMove(this Transform t, Vector3 end, float d, bool snapping = false) => V3(() => t.position, v => t.position = v, end, d, t);
        public static Tweener DOMoveX(this Transform t, float end, float d, bool snapping = false) => F(() => t.position.x, v => t.position = new Vector3(v, t.position.y, t.position.z), end, d, t);
        public static Tweener DOMoveY(this Transform t, float end, float d, bool snapping = false) => F(() => t.position.y, v => t.position = new Vector3(t.position.x, v, t.position.z), end, d, t);
        public static Tweener DOMoveZ(this Transform t, float end, float d, bool snapping = false) => F(() => t.position.z, v => t.position = new Vector3(t.position.x, t.position.y, v), end, d, t);
        public static Tweener DOLocalMove(this Transform t, Vector3 end, float d, bool snapping = false) => V3(() => t.localPosition, v => t.localPosition = v, end, d, t);
        public static Tweener DOLocalMoveX(this Transform t, float end, float d, bool snapping = false) => F(() => t.localPosition.x, v => t.localPosition = new Vector3(v, t.localPosition.y, t.localPosition.z), end, d, t);
        public static Tweener DOLocalMoveY(this Transform t, float end, float d, bool snapping = false) => F(() => t.localPosition.y, v => t.localPosition = new Vector3(t.localPosition.x, v, t.localPosition.z), end, d, t);
        public static Tweener DOLocalMoveZ(this Transform t, float end, float d, bool snapping = false) => F(() => t.localPosition.z, v => t.localPosition = new Vector3(t.localPosition.x, t.localPosition.y, v), end, d, t);
        public static Tweener DOScale(this Transform t, Vector3 end, float d) => V3(() => t.localScale, v => t.localScale = v, end, d, t);
        public static Tweener DOScale(this Transform t, float end, float d) => V3(() => t.localScale, v => t.localScale = v, new Vector3(end, end, end), d, t);
        public static Tweener DOScaleX(this Transform t, float end, float d) => F(() => t.localScale.x, v => t.localScale = new Vector3(v, t.localScale.y, t.localScale.z), end, d, t);
        public static Tweener DOScaleY(this Transform t, float end, float d) => F(() => t.localScale.y, v => t.localScale = new Vector3(t.localScale.x, v, t.localScale.z), end, d, t);
        public static Tweener DORotate(this Transform t, Vector3 end, float d, RotateMode mode = RotateMode.Fast) => V3(() => t.eulerAngles, v => t.eulerAngles = v, end, d, t);
        public static Tweener DOLocalRotate(this Transform t, Vector3 end, float d, RotateMode mode = RotateMode.Fast) => V3(() => t.localEulerAngles, v => t.localEulerAngles = v, end, d, t);
        public static Tweener DORotateQuaternion(this Transform t, Quaternion end, float d) => DORotate(t, end.eulerAngles, d);
        public static Tweener DOPunchScale(this Transform t, Vector3 punch, float d, int vibrato = 10, float elasticity = 1f) => Punch(() => t.localScale, v => t.localScale = v, punch, d, vibrato, t);
        public static Tweener DOPunchPosition(this Transform t, Vector3 punch, float d, int vibrato = 10, float elasticity = 1f, bool snapping = false) => Punch(() => t.localPosition, v => t.localPosition = v, punch, d, vibrato, t);
        public static Tweener DOPunchRotation(this Transform t, Vector3 punch, float d, int vibrato = 10, float elasticity = 1f) => Punch(() => t.localEulerAngles, v => t.localEulerAngles = v, punch, d, vibrato, t);
        public static Tweener DOShakePosition(this Transform t, float d, float strength = 1, int vibrato = 10, float randomness = 90, bool snapping = false, bool fadeOut = true) => Punch(() => t.localPosition, v => t.localPosition = v, new Vector3(strength, strength, 0) * 0.5f, d, vibrato, t);
        public static Tweener DOShakeScale(this Transform t, float d, float strength = 1, int vibrato = 10, float randomness = 90, bool fadeOut = true) => Punch(() => t.localScale, v => t.localScale = v, Vector3.one * strength * 0.5f, d, vibrato, t);
        public static Tweener DOShakeRotation(this Transform t, float d, float strength = 90, int vibrato = 10, float randomness = 90, bool fadeOut = true) => Punch(() => t.localEulerAngles, v => t.localEulerAngles = v, new Vector3(0, 0, strength), d, vibrato, t);

        /// <summary>An oscillation around the start value that dies out and ends where it began.</summary>
        static Tweener Punch(Func<Vector3> g, Action<Vector3> s, Vector3 punch, float d, int vibrato, object target)
        {
            Vector3 start = default;
            var tw = new Tweener { ease = Ease.Linear };
            tw.startup = () => start = g();
            tw.apply = (e, loop) => s(e >= 1 ? start : start + punch * Mathf.Sin(e * Mathf.PI * Math.Max(1, vibrato) / 2f) * (1 - e));
            return DOTween.Add(tw, target, d).SetEase(Ease.Linear);
        }

        public static Tweener DOPath(this Transform t, Vector3[] path, float d, PathType pathType = PathType.Linear, PathMode mode = PathMode.Full3D, int resolution = 10, Color? gizmoColor = null) =>
            Path(() => t.position, v => t.position = v, path, d, pathType, t);
        public static Tweener DOLocalPath(this Transform t, Vector3[] path, float d, PathType pathType = PathType.Linear, PathMode mode = PathMode.Full3D, int resolution = 10, Color? gizmoColor = null) =>
            Path(() => t.localPosition, v => t.localPosition = v, path, d, pathType, t);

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
        public static int DOKill(this Material m, bool complete = false) => DOTween.Kill(m, complete);
        public static int DOComplete(this Component c, bool withCallbacks = false) => DOTween.Complete(c);
        public static int DOPause(this Component c) => DOTween.Pause(c);
        public static int DOPlay(this Component c) => DOTween.Play(c);

        public static Tweener DOColor(this SpriteRenderer r, Color end, float d) => C(() => r.color, v => r.color = v, end, d, r);
        public static Tweener DOFade(this SpriteRenderer r, float end, float d) => F(() => r.color.a, a => r.color = Fade(r.color, a), end, d, r);
        public static Tweener DOColor(this Material m, Color end, float d) => C(() => m.color, v => m.color = v, end, d, m);
        public static Tweener DOColor(this Material m, Color end, string property, float d) => C(() => m.GetColor(property), v => m.SetColor(property, v), end, d, m);
        public static Tweener DOFade(this Material m, float end, float d) => F(() => m.color.a, a => m.color = Fade(m.color, a), end, d, m);
        public static Tweener DOFloat(this Material m, float end, string property, float d) => F(() => m.GetFloat(property), v => m.SetFloat(property, v), end, d, m);
        public static Tweener DOOrthoSize(this Camera c, float end, float d) => F(() => c.orthographicSize, v => c.orthographicSize = v, end, d, c);
        public static Tweener DOFieldOfView(this Camera c, float end, float d) => F(() => c.fieldOfView, v => c.fieldOfView = v, end, d, c);
        public static Tweener DOColor(this Camera c, Color end, float d) => C(() => c.backgroundColor, v => c.backgroundColor = v, end, d, c);
        public static Tweener DOFade(this AudioSource a, float end, float d) => F(() => a.volume, v => a.volume = v, end, d, a);
        public static Tweener DOColor(this Light l, Color end, float d) => C(() => l.color, v => l.color = v, end, d, l);
        public static Tweener DOIntensity(this Light l, float end, float d) => F(() => l.intensity, v => l.intensity = v, end, d, l);

        // UI (DOTween's ShortcutExtensions46)
        public static Tweener DOFade(this CanvasGroup g, float end, float d) => F(() => g.alpha, v => g.alpha = v, end, d, g);
        public static Tweener DOFade(this Graphic g, float end, float d) => F(() => g.color.a, a => g.color = Fade(g.color, a), end, d, g);
        public static Tweener DOColor(this Graphic g, Color end, float d) => C(() => g.color, v => g.color = v, end, d, g);
        public static Tweener DOFade(this Image g, float end, float d) => F(() => g.color.a, a => g.color = Fade(g.color, a), end, d, g);
        public static Tweener DOColor(this Image g, Color end, float d) => C(() => g.color, v => g.color = v, end, d, g);
        public static Tweener DOFillAmount(this Image g, float end, float d) => F(() => g.fillAmount, v => g.fillAmount = v, end, d, g);
        public static Tweener DOFade(this Text g, float end, float d) => F(() => g.color.a, a => g.color = Fade(g.color, a), end, d, g);
        public static Tweener DOColor(this Text g, Color end, float d) => C(() => g.color, v => g.color = v, end, d, g);
        public static Tweener DOText(this Text g, string end, float d, bool richText = true, ScrambleMode mode = ScrambleMode.None, string chars = null)
        {
            var t = DOTween.To(() => 0f, v => g.text = end.Substring(0, Math.Min(end.Length, (int)Math.Round(v * end.Length))), 1f, d);
            t.target = g; t.ease = Ease.Linear;
            return t;
        }
        public static Tweener DOValue(this Slider s, float end, float d, bool snapping = false) => F(() => s.value, v => s.value = v, end, d, s);
        public static Tweener DOAnchorPos(this RectTransform r, Vector2 end, float d, bool snapping = false) => V3(() => r.anchoredPosition, v => r.anchoredPosition = v, end, d, r);
        public static Tweener DOAnchorPosX(this RectTransform r, float end, float d, bool snapping = false) => F(() => r.anchoredPosition.x, v => r.anchoredPosition = new Vector2(v, r.anchoredPosition.y), end, d, r);
        public static Tweener DOAnchorPosY(this RectTransform r, float end, float d, bool snapping = false) => F(() => r.anchoredPosition.y, v => r.anchoredPosition = new Vector2(r.anchoredPosition.x, v), end, d, r);
        public static Tweener DOSizeDelta(this RectTransform r, Vector2 end, float d, bool snapping = false) => V3(() => r.sizeDelta, v => r.sizeDelta = v, end, d, r);
        public static Tweener DOVerticalNormalizedPos(this ScrollRect s, float end, float d, bool snapping = false) => F(() => s.verticalNormalizedPosition, v => s.verticalNormalizedPosition = v, end, d, s);
    }
}
