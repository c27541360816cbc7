// Stand-in for DOTween: tweens, sequences, easing and the shortcut extensions the game calls.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);

    public enum Ease { Linear, InSine, OutSine, InCubic, OutCubic, OutQuad, InOutQuad, OutQuart, OutQuint, InOutQuint, InExpo, OutExpo, OutCirc, OutBack, OutElastic, OutBounce }
    public enum RotateMode { Fast, FastBeyond360 }

    public struct Color2
    {
        public Color ca, cb;
        public Color2(Color ca, Color cb) { this.ca = ca; this.cb = cb; }
    }

    public abstract class Tween
    {
        internal float delay, duration, elapsed, at;
        internal int loops = 1, loop;
        internal Ease ease = Ease.OutQuad;
        internal TweenCallback onComplete;
        internal UnityEngine.Object target;
        internal bool started, done, killed, nested;

        internal virtual bool Gone => (object)target != null && target == null;
        internal virtual void Begin() { }
        internal abstract void Apply(float e);
        internal virtual void Restart() { }

        // Moves to local time t (delay included); loops restart from the start values.
        internal void Run(float t)
        {
            if (t < delay) return;
            if (!started) { started = true; Begin(); }
            float p = t - delay;
            bool fin = loops >= 0 && p >= duration * loops;
            int n = fin ? loops - 1 : duration > 0 ? (int)(p / duration) : 0;
            for (; loop < n; loop++) { Step(duration); if (killed) return; Restart(); }
            Step(fin ? duration : p - n * duration);
            if (fin && !done && !killed) { done = true; onComplete?.Invoke(); }
        }

        void Step(float lt) => Apply(DOTween.Eval(ease, duration > 0 ? lt / duration : 1));
    }

    public class Tweener : Tween
    {
        internal Action begin;
        internal Action<float> apply;
        internal override void Begin() => begin?.Invoke();
        internal override void Apply(float e) => apply?.Invoke(e);
    }

    public sealed class Sequence : Tween
    {
        readonly List<Tween> items = new List<Tween>();
        float last;

        internal Sequence() { ease = Ease.Linear; }

        internal override bool Gone => items.Exists(t => t.Gone);

        internal override void Apply(float e)
        {
            // At the sequence's end each tween it holds runs to its own end, whatever rounding leaves of s - at.
            float s = e >= 1 ? float.PositiveInfinity : e * duration;
            for (int i = 0; i < items.Count && !killed; i++)
                if (!items[i].done && s >= items[i].at) items[i].Run(s - items[i].at);
        }

        internal override void Restart()
        {
            foreach (var t in items) { t.done = false; t.loop = 0; t.Restart(); }
        }

        Sequence Insert(float pos, Tween t)
        {
            DOTween.active.Remove(t);
            t.nested = true;
            t.at = last = pos + t.delay;
            t.delay = 0;
            duration = Math.Max(duration, t.at + t.duration * t.loops);
            items.Add(t);
            return this;
        }

        public Sequence Append(Tween t) => Insert(duration, t);
        public Sequence Join(Tween t) => Insert(last, t);
        public Sequence AppendCallback(TweenCallback cb) => Insert(duration, new Tweener { onComplete = cb });
        public Sequence AppendInterval(float interval) { duration += interval; return this; }

        public Sequence PrependInterval(float interval)
        {
            foreach (var t in items) t.at += interval;
            duration += interval;
            last += interval;
            return this;
        }
    }

    public static class DOTween
    {
        internal static readonly List<Tween> active = new List<Tween>();

        internal static T Add<T>(T t) where T : Tween { active.Add(t); return t; }

        public static Sequence Sequence() => Add(new Sequence());

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration) =>
            Make(null, getter, setter, endValue, duration, Lerp);

        internal static float Lerp(float a, float b, float t) => a + (b - a) * t;

        internal static Tweener Make<T>(UnityEngine.Object target, DOGetter<T> get, DOSetter<T> set, T end, float duration, Func<T, T, float, T> lerp)
        {
            T start = default;
            return Add(new Tweener { target = target, duration = duration, begin = () => start = get(), apply = e => set(lerp(start, end, e)) });
        }

        // host side
        public static void ManualUpdate(float deltaTime, float unscaledDeltaTime)
        {
            // Every live top-level tween advances here by deltaTime, unlike DOTween, where
            // ManualUpdate only moves tweens set to UpdateType.Manual. unscaledDeltaTime is never
            // read.
            foreach (var t in active.ToArray())
            {
                if (t.killed || t.nested) continue;
                try
                {
                    if (t.Gone) t.killed = true;
                    else t.Run(t.elapsed += deltaTime);
                }
                catch (Exception e)
                {
                    Console.WriteLine($"Exception: {e.GetType().FullName}: {e.Message}");
                    t.killed = true;
                }
                if (t.killed || t.done) active.Remove(t);
            }
        }

        // host side
        public static int KillAll(bool complete = false)
        {
            var all = active.ToArray();
            foreach (var t in all) t.Kill(complete);
            return all.Length;
        }

        internal static float Eval(Ease e, float t)
        {
            float u = 1 - t;
            switch (e)
            {
                case Ease.InSine: return 1 - MathF.Cos(t * MathF.PI / 2);
                case Ease.OutSine: return MathF.Sin(t * MathF.PI / 2);
                case Ease.InCubic: return t * t * t;
                case Ease.OutCubic: return 1 - u * u * u;
                case Ease.OutQuad: return 1 - u * u;
                case Ease.InOutQuad: return t < 0.5f ? 2 * t * t : 1 - 2 * u * u;
                case Ease.OutQuart: return 1 - u * u * u * u;
                case Ease.OutQuint: return 1 - MathF.Pow(u, 5);
                case Ease.InOutQuint: return t < 0.5f ? 16 * MathF.Pow(t, 5) : 1 - 16 * MathF.Pow(u, 5);
                case Ease.InExpo: return t <= 0 ? 0 : MathF.Pow(2, 10 * t - 10);
                case Ease.OutExpo: return t >= 1 ? 1 : 1 - MathF.Pow(2, -10 * t);
                case Ease.OutCirc: return MathF.Sqrt(1 - u * u);
                case Ease.OutBack: return 1 - 2.70158f * u * u * u + 1.70158f * u * u;
                case Ease.OutElastic: return t <= 0 ? 0 : t >= 1 ? 1 : MathF.Pow(2, -10 * t) * MathF.Sin((10 * t - 0.75f) * MathF.PI * 2 / 3) + 1;
                case Ease.OutBounce:
                    const float k = 7.5625f, d = 2.75f;
                    if (t < 1 / d) return k * t * t;
                    if (t < 2 / d) { t -= 1.5f / d; return k * t * t + 0.75f; }
                    if (t < 2.5f / d) { t -= 2.25f / d; return k * t * t + 0.9375f; }
                    t -= 2.625f / d; return k * t * t + 0.984375f;
                default: return t;
            }
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
        public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; return t; }
        /// <summary>
        /// A target that is not a UnityEngine.Object is kept as null here, unlike DOTween, which
        /// accepts any object as a tween's target.
        /// </summary>
        public static T SetTarget<T>(this T t, object target) where T : Tween { t.target = target as UnityEngine.Object; return t; }
        public static T SetLoops<T>(this T t, int loops) where T : Tween { t.loops = loops; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }

        public static void Kill(this Tween t, bool complete = false)
        {
            if (t == null || t.killed) return;
            if (complete && !t.done && t.loops >= 0) t.Run(t.delay + t.duration * t.loops);
            t.killed = true;
            DOTween.active.Remove(t);
        }
    }

    public static class ShortcutExtensions
    {
        static Color Alpha(Color c, float a) { c.a = a; return c; }
        static float Wrap(float x) => x - 360 * MathF.Round(x / 360);
        static float Rnd(float s) => UnityEngine.Random.Range(-s, s);

        public static int DOKill(this Component target, bool complete = false)
        {
            var list = DOTween.active.FindAll(t => (object)t.target == target);
            foreach (var t in list) t.Kill(complete);
            return list.Count;
        }

        static Tweener Local(Transform tr, Vector3 end, float duration, Func<Vector3, Vector3, float, Vector3> lerp) =>
            DOTween.Make(tr, () => tr.localPosition, v => tr.localPosition = v, end, duration, lerp);

        static Tweener Axis(Transform tr, bool world, bool y, float end, float duration) =>
            DOTween.Make(tr, () => { Vector3 p = world ? tr.position : tr.localPosition; return y ? p.y : p.x; }, x =>
            {
                Vector3 p = world ? tr.position : tr.localPosition;
                if (y) p.y = x; else p.x = x;
                if (world) tr.position = p; else tr.localPosition = p;
            }, end, duration, DOTween.Lerp);

        public static Tweener DOScale(this Transform tr, Vector3 endValue, float duration) =>
            DOTween.Make(tr, () => tr.localScale, v => tr.localScale = v, endValue, duration, Vector3.LerpUnclamped);

        public static Tweener DOScale(this Transform tr, float endValue, float duration) => tr.DOScale(Vector3.one * endValue, duration);
        public static Tweener DOMoveX(this Transform tr, float endValue, float duration) => Axis(tr, true, false, endValue, duration);
        public static Tweener DOMoveY(this Transform tr, float endValue, float duration) => Axis(tr, true, true, endValue, duration);
        public static Tweener DOLocalMoveX(this Transform tr, float endValue, float duration) => Axis(tr, false, false, endValue, duration);
        public static Tweener DOLocalMoveY(this Transform tr, float endValue, float duration) => Axis(tr, false, true, endValue, duration);
        public static Tweener DOLocalMove(this Transform tr, Vector3 endValue, float duration) => Local(tr, endValue, duration, Vector3.LerpUnclamped);

        public static Tweener DORotate(this Transform tr, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast) =>
            DOTween.Make(tr, () => tr.rotation.eulerAngles, v => tr.rotation = Quaternion.Euler(v), endValue, duration, (a, b, t) =>
            {
                Vector3 d = b - a;
                if (mode == RotateMode.Fast) d = new Vector3(Wrap(d.x), Wrap(d.y), Wrap(d.z));
                return a + d * t;
            });

        public static Tweener DOShakePosition(this Transform tr, float duration, Vector3 strength, int vibrato = 10, float randomness = 90, bool snapping = false, bool fadeOut = true)
        {
            // randomness and snapping are ignored here, unlike DOTween, which uses randomness to
            // vary the shake direction and snapping to round values to whole numbers. Instead,
            // each axis draws a uniform offset within plus or minus strength, a new one every
            // 1/vibrato of a second, which fades linearly to nothing when fadeOut is set.
            int seg = -1;
            Vector3 off = Vector3.zero;
            return Local(tr, Vector3.zero, duration, (a, b, t) =>
            {
                if (t >= 1) return a;
                int k = (int)(t * duration * vibrato);
                if (k != seg) { seg = k; off = new Vector3(Rnd(strength.x), Rnd(strength.y), Rnd(strength.z)); }
                return a + off * (fadeOut ? 1 - t : 1);
            }).SetEase(Ease.Linear);
        }

        public static Tweener DOLocalJump(this Transform tr, Vector3 endValue, float jumpPower, int numJumps, float duration, bool snapping = false) =>
            Local(tr, endValue, duration, (a, b, t) =>
            {
                // snapping is ignored here, unlike DOTween, where it rounds values to whole
                // numbers.
                float u = t * numJumps % 1;
                return Vector3.LerpUnclamped(a, b, t) + new Vector3(0, jumpPower * 4 * u * (1 - u), 0);
            });

        public static Tweener DOFade(this SpriteRenderer r, float endValue, float duration) =>
            DOTween.Make(r, () => r.color.a, a => r.color = Alpha(r.color, a), endValue, duration, DOTween.Lerp);

        public static Tweener DOFade(this Image img, float endValue, float duration) =>
            DOTween.Make(img, () => img.color.a, a => img.color = Alpha(img.color, a), endValue, duration, DOTween.Lerp);

        public static Tweener DOColor(this SpriteRenderer r, Color endValue, float duration) =>
            DOTween.Make(r, () => r.color, c => r.color = c, endValue, duration, Color.LerpUnclamped);

        public static Tweener DOColor(this LineRenderer lr, Color2 startValue, Color2 endValue, float duration) =>
            DOTween.Make(lr, () => startValue, c => { lr.startColor = c.ca; lr.endColor = c.cb; }, endValue, duration,
                (a, b, t) => new Color2(Color.LerpUnclamped(a.ca, b.ca, t), Color.LerpUnclamped(a.cb, b.cb, t)));
    }
}
