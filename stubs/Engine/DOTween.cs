// Stand-in for DOTween (DG.Tweening): the tweens the project calls, moved frame by frame by the engine
// stand-in's EngineHost after each Update, each ending on its end value.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum Ease { Unset, Linear, InQuad, OutQuad, InOutQuad }

    public abstract class Tween
    {
        internal float duration, delay, elapsed;
        internal int loops = 1, loopsDone;
        internal Ease ease = Ease.Unset;
        internal AnimationCurve curve;
        internal bool unscaled, started, complete, killed, nested;
        internal TweenCallback onComplete;
        internal UnityEngine.Object target;

        internal Tween() { DOTween.Add(this); }

        internal float Eased(float t)
        {
            if (curve != null) return curve.Evaluate(t);
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.InQuad: return t * t;
                case Ease.InOutQuad: return t < 0.5f ? 2 * t * t : 1 - (-2 * t + 2) * (-2 * t + 2) / 2;
                default: return 1 - (1 - t) * (1 - t); // DOTween's default ease is OutQuad
            }
        }

        internal virtual void Begin() { }
        internal abstract void Apply(float time);

        /// <summary>Advances by dt; true once every loop has played.</summary>
        internal bool Advance(float dt)
        {
            if (complete || killed) return true;
            if (delay > 0) { delay -= dt; if (delay > 0) return false; dt = -delay; delay = 0; }
            if (!started) { started = true; Begin(); }
            elapsed += dt;
            while (elapsed >= duration)
            {
                Apply(duration);
                loopsDone++;
                if (loops >= 0 && loopsDone >= loops) { Finish(); return true; }
                elapsed -= duration;
                if (duration <= 0) return false;
                Restart();
            }
            Apply(elapsed);
            return false;
        }

        internal virtual void Restart() { }

        internal void Finish()
        {
            complete = true;
            onComplete?.Invoke();
        }

        internal void Complete()
        {
            if (complete || killed) return;
            if (!started) { started = true; Begin(); }
            Apply(duration);
            Finish();
        }
    }

    public class Tweener : Tween
    {
        readonly Action<float> set;
        readonly Action beginAction;

        // begin reads the start value when the tween starts; setAt writes the value at eased progress p.
        internal Tweener(UnityEngine.Object target, float duration, Action begin, Action<float> setAt)
        {
            this.target = target;
            this.duration = duration;
            beginAction = begin;
            set = setAt;
        }

        internal override void Begin() { beginAction?.Invoke(); }
        internal override void Apply(float time) { set(Eased(duration <= 0 ? 1 : time / duration)); }
    }

    public class Sequence : Tween
    {
        readonly List<(float start, Tween tween)> items = new List<(float, Tween)>();

        internal Sequence() { ease = Ease.Linear; }

        internal void Add(Tween t)
        {
            t.nested = true;
            items.Add((duration, t));
            duration += t.duration + t.delay;
            t.delay = 0;
        }

        internal void AddInterval(float seconds) { duration += seconds; }

        internal override void Apply(float time)
        {
            float at = Eased(duration <= 0 ? 1 : time / duration) * duration;
            foreach (var (start, t) in items)
            {
                if (at < start) continue;
                if (!t.started) { t.started = true; t.Begin(); }
                float local = Math.Min(at - start, t.duration);
                if (local >= t.duration) { if (!t.complete) { t.Apply(t.duration); t.Finish(); } }
                else t.Apply(local);
            }
        }

        internal override void Restart()
        {
            foreach (var (_, t) in items) t.complete = false;
        }
    }

    public static class DOTween
    {
        static readonly List<Tween> active = new List<Tween>();
        static bool hooked;

        internal static void Add(Tween t)
        {
            if (!hooked) { hooked = true; EngineHost.AfterUpdate += Update; }
            active.Add(t);
        }

        static void Update(float dt, float unscaledDt)
        {
            foreach (var t in active.ToArray())
            {
                if (t.nested || t.killed || (t.target is UnityEngine.Object o && !o)) { active.Remove(t); continue; }
                try { if (t.Advance(t.unscaled ? unscaledDt : dt)) active.Remove(t); }
                catch (Exception e) { active.Remove(t); Debug.LogException(e); }
            }
        }

        public static Sequence Sequence() { return new Sequence(); }
    }

    public static class TweenSettingsExtensions
    {
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; t.curve = null; return t; }
        public static T SetEase<T>(this T t, AnimationCurve curve) where T : Tween { t.curve = curve; return t; }
        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween { t.unscaled = isIndependentUpdate; return t; }
        public static T SetLoops<T>(this T t, int loops) where T : Tween { t.loops = loops; return t; }
        public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; return t; }
        public static Sequence Append(this Sequence s, Tween t) { s.Add(t); return s; }
        public static Sequence AppendInterval(this Sequence s, float interval) { s.AddInterval(interval); return s; }
    }

    public static class TweenExtensions
    {
        /// <summary>Stops the tween; with complete, it first jumps to its end and calls OnComplete.</summary>
        public static void Kill(this Tween t, bool complete = false)
        {
            if (t == null) return;
            if (complete) t.Complete();
            t.killed = true;
        }

        public static bool IsComplete(this Tween t) { return t.complete; }
        /// <summary>The loops set on the tween, -1 for endless.</summary>
        public static int Loops(this Tween t) { return t.loops; }
    }

    public static class ShortcutExtensions
    {
        static Tweener Vector(UnityEngine.Object target, float duration, Func<Vector3> get, Action<Vector3> set, Func<Vector3, Vector3> end)
        {
            Vector3 from = Vector3.zero, to = Vector3.zero;
            return new Tweener(target, duration, () => { from = get(); to = end(from); }, p => set(Vector3.Lerp(from, to, p)));
        }

        public static Tweener DOFade(this CanvasGroup g, float endValue, float duration)
        {
            float from = 0;
            return new Tweener(g, duration, () => from = g.alpha, p => g.alpha = from + (endValue - from) * p);
        }

        public static Tweener DOColor(this Graphic g, Color endValue, float duration)
        {
            Color from = default(Color);
            return new Tweener(g, duration, () => from = g.color, p => g.color = Color.Lerp(from, endValue, p));
        }

        public static Tweener DOScale(this Transform t, Vector3 endValue, float duration)
        {
            return Vector(t, duration, () => t.localScale, v => t.localScale = v, _ => endValue);
        }

        public static Tweener DOScale(this Transform t, float endValue, float duration)
        {
            return t.DOScale(new Vector3(endValue, endValue, endValue), duration);
        }

        public static Tweener DOScaleY(this Transform t, float endValue, float duration)
        {
            return Vector(t, duration, () => t.localScale, v => t.localScale = v, s => new Vector3(s.x, endValue, s.z));
        }

        public static Tweener DOMove(this Transform t, Vector3 endValue, float duration, bool snapping = false)
        {
            // The snapping argument is ignored in this stub's moves and in DOLocalJump; DOTween
            // rounds the tweened values to whole numbers when it is true.
            return Vector(t, duration, () => t.position, v => t.position = v, _ => endValue);
        }

        public static Tweener DOLocalMove(this Transform t, Vector3 endValue, float duration, bool snapping = false)
        {
            return Vector(t, duration, () => t.localPosition, v => t.localPosition = v, _ => endValue);
        }

        public static Tweener DOLocalMoveX(this Transform t, float endValue, float duration, bool snapping = false)
        {
            return Vector(t, duration, () => t.localPosition, v => t.localPosition = v, s => new Vector3(endValue, s.y, s.z));
        }

        public static Tweener DOLocalMoveY(this Transform t, float endValue, float duration, bool snapping = false)
        {
            return Vector(t, duration, () => t.localPosition, v => t.localPosition = v, s => new Vector3(s.x, endValue, s.z));
        }

        public static Tweener DORotate(this Transform t, Vector3 endValue, float duration)
        {
            Vector3 fromEuler = Vector3.zero;
            return new Tweener(t, duration, () => { fromEuler = t.eulerAngles; },
                p => t.eulerAngles = p >= 1 ? endValue : Vector3.Lerp(fromEuler, Nearest(fromEuler, endValue), p));
        }

        static Vector3 Nearest(Vector3 from, Vector3 to)
        {
            float N(float a, float b) { float d = (b - a) % 360; if (d > 180) d -= 360; if (d < -180) d += 360; return a + d; }
            return new Vector3(N(from.x, to.x), N(from.y, to.y), N(from.z, to.z));
        }

        /// <summary>Swings the rotation by punch, fading, and returns to where it started.</summary>
        public static Tweener DOPunchRotation(this Transform t, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1)
        {
            // elasticity is ignored here; in DOTween it sets how far the swing goes back past the
            // start rotation, from 0 (not at all) to 1 (a full swing to the opposite side).
            Vector3 from = Vector3.zero;
            return new Tweener(t, duration, () => from = t.localEulerAngles,
                p => t.localEulerAngles = from + punch * (Mathf.Sin(p * Mathf.PI * vibrato / 2) * (1 - p)));
        }

        /// <summary>Shakes the rotation within strength, fading out, and returns to where it started.</summary>
        public static Tweener DOShakeRotation(this Transform t, float duration, Vector3 strength, int vibrato = 10, float randomness = 90, bool fadeOut = true)
        {
            // randomness is ignored in this stub, which shakes along strength with a sine wave;
            // DOTween picks random directions within randomness degrees.
            Vector3 from = Vector3.zero;
            return new Tweener(t, duration, () => from = t.localEulerAngles,
                p => t.localEulerAngles = from + strength * (Mathf.Sin(p * Mathf.PI * vibrato) * (fadeOut ? 1 - p : (p >= 1 ? 0 : 1))));
        }

        /// <summary>Moves to endValue while hopping numJumps times up to jumpPower.</summary>
        public static Sequence DOLocalJump(this Transform t, Vector3 endValue, float jumpPower, int numJumps, float duration, bool snapping = false)
        {
            Vector3 from = Vector3.zero;
            var s = DOTween.Sequence();
            s.Add(new Tweener(t, duration, () => from = t.localPosition,
                p => t.localPosition = Vector3.Lerp(from, endValue, p) + Vector3.up * (jumpPower * Math.Abs(Mathf.Sin(p * Mathf.PI * numJumps)))) { ease = Ease.Linear });
            s.target = t;
            return s;
        }
    }
}
