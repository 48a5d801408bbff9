// Stand-in for DOTween (not served for plain .NET): real tweens advanced by the frame loop
// (Engine.OnFrame), with DOTween's meaning for the members the scripts use.
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    // OutQuad is DOTween's default ease.
    public enum Ease { Linear, OutQuad, InCubic, OutCubic }

    /// <summary>
    /// This stub has only two modes. DOTween's RotateMode also has the axis-add modes (WorldAxisAdd
    /// and LocalAxisAdd).
    /// </summary>
    public enum RotateMode { Fast, FastBeyond360 }

    public static class DOTween
    {
        static readonly List<Tween> tweens = new List<Tween>();

        static DOTween()
        {
            Engine.OnFrame += Update;
            Engine.OnReset += tweens.Clear;
        }

        /// <summary>
        /// Does nothing in this stub and returns nothing. DOTween's Init sets up its engine and
        /// returns an object for settings. Here the frame hookup happens in the static constructor,
        /// on first use.
        /// </summary>
        public static void Init()
        {
        }

        internal static void Add(Tween t) => tweens.Add(t);

        // Tweens added by callbacks during the pass start in the next frame.
        static void Update()
        {
            foreach (var t in tweens.ToArray())
                if (t.active)
                    t.Advance(t.ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime);
            tweens.RemoveAll(t => !t.active);
        }

        internal static int Kill(object target, bool complete)
        {
            int n = 0;
            foreach (var t in tweens.ToArray())
                if (t.active && t.target == target)
                {
                    t.Kill(complete);
                    n++;
                }
            return n;
        }
    }

    public abstract class Tween
    {
        internal object target;
        internal float duration, delay, elapsed;
        internal bool active = true, started, ignoreTimeScale;
        internal Ease ease = Ease.OutQuad;
        internal TweenCallback onComplete;
        // Called when the tween really starts (after its delay); reads the start value and
        // returns the setter that takes the eased progress.
        readonly Func<Action<float>> startup;
        Action<float> apply;

        internal Tween(object target, float duration, Func<Action<float>> startup)
        {
            this.target = target;
            this.duration = duration;
            this.startup = startup;
            DOTween.Add(this);
        }

        public void Kill(bool complete = false)
        {
            if (!active)
                return;
            if (complete)
                Complete();
            else
                active = false;
        }

        internal void Advance(float dt)
        {
            if (target is Object o && o == null)
            {
                active = false;
                return;
            }
            if (!started)
            {
                delay -= dt;
                if (delay > 0)
                    return;
                dt = -delay;
                Start();
            }
            elapsed += dt;
            if (elapsed >= duration)
                Complete();
            else
                apply(Evaluate(ease, elapsed / duration));
        }

        void Start()
        {
            started = true;
            apply = startup();
        }

        void Complete()
        {
            if (!started)
                Start();
            apply(1f);
            active = false;
            onComplete?.Invoke();
        }

        static float Evaluate(Ease ease, float t)
        {
            switch (ease)
            {
                case Ease.OutQuad: return -t * (t - 2);
                case Ease.InCubic: return t * t * t;
                case Ease.OutCubic: t -= 1; return t * t * t + 1;
                default: return t;
            }
        }
    }

    public class Tweener : Tween
    {
        internal Tweener(object target, float duration, Func<Action<float>> startup) : base(target, duration, startup)
        {
        }
    }

    public static class DOVirtual
    {
        public static Tween DelayedCall(float delay, TweenCallback callback, bool ignoreTimeScale = true)
        {
            var t = new Tweener(null, delay, () => p => { });
            t.ignoreTimeScale = ignoreTimeScale;
            t.onComplete = callback;
            return t;
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.ease = ease;
            return t;
        }

        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            t.delay = delay;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }
    }

    public static class ShortcutExtensions
    {
        // Progress 1 gives the end value exactly.
        static Vector3 Lerp(Vector3 a, Vector3 b, float p) => p == 1f ? b : a + (b - a) * p;
        static float Lerp(float a, float b, float p) => p == 1f ? b : a + (b - a) * p;
        static Color Lerp(Color a, Color b, float p) => new Color(Lerp(a.r, b.r, p), Lerp(a.g, b.g, p), Lerp(a.b, b.b, p), Lerp(a.a, b.a, p));

        public static Tweener DOScale(this Transform target, float endValue, float duration) => target.DOScale(Vector3.one * endValue, duration);

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return new Tweener(target, duration, () =>
            {
                var from = target.localScale;
                return p => target.localScale = Lerp(from, endValue, p);
            });
        }

        // FastBeyond360 turns by endValue minus the start angles, even past 360 degrees; Fast takes the
        // shortest way on each axis.
        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            return new Tweener(target, duration, () =>
            {
                var from = target.eulerAngles;
                var change = endValue - from;
                if (mode == RotateMode.Fast)
                    change = new Vector3(Shortest(change.x), Shortest(change.y), Shortest(change.z));
                return p => target.rotation = Quaternion.Euler(from + change * p);
            });
        }

        static float Shortest(float d)
        {
            d %= 360f;
            return d > 180f ? d - 360f : d < -180f ? d + 360f : d;
        }

        public static int DOKill(this Component target, bool complete = false) => DOTween.Kill(target, complete);

        public static Tweener DOColor(this SpriteRenderer target, Color endValue, float duration)
        {
            return new Tweener(target, duration, () =>
            {
                var from = target.color;
                return p => target.color = Lerp(from, endValue, p);
            });
        }

        public static Tweener DOFade(this SpriteRenderer target, float endValue, float duration)
        {
            return new Tweener(target, duration, () =>
            {
                var from = target.color.a;
                return p =>
                {
                    var c = target.color;
                    c.a = Lerp(from, endValue, p);
                    target.color = c;
                };
            });
        }

        public static Tweener DOColor(this Material target, Color endValue, float duration)
        {
            return new Tweener(target, duration, () =>
            {
                var from = target.color;
                return p => target.color = Lerp(from, endValue, p);
            });
        }
    }
}
