// Replacement for DOTween (DG.Tweening), with the members src/ calls. Tweens really interpolate
// over the frames' deltaTime: the start value is read when a tween starts (after its delay), a
// tween never completes inside the call that made it, infinite loops go on, and a tween dies with
// its target.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public enum Ease { Linear, OutQuad }
    public enum LoopType { Restart, Yoyo }

    public abstract class Tween
    {
        public TweenCallback onComplete;
        internal UnityEngine.Object target;
        internal float duration, delay, elapsed;
        internal int loops = 1;
        internal LoopType loopType;
        internal Ease ease = Ease.OutQuad;
        internal bool started, isFrom, killed;
        internal abstract void Startup();
        internal abstract void Apply(float t);
    }

    public sealed class Tweener : Tween
    {
        readonly Func<float[]> getter;
        readonly Action<float[]> setter;
        float[] from, to;

        internal Tweener(UnityEngine.Object target, Func<float[]> getter, Action<float[]> setter, float[] endValue, float duration)
        {
            this.target = target;
            this.getter = getter;
            this.setter = setter;
            to = endValue;
            this.duration = duration;
            TweenManager.Add(this);
        }

        internal override void Startup()
        {
            from = getter();
            if (isFrom)
            {
                var start = to;
                to = from;
                from = start;
                setter(from);
            }
        }

        internal override void Apply(float t)
        {
            setter(from.Select((f, i) => f + (to[i] - f) * t).ToArray());
        }
    }

    public static class TweenManager
    {
        static readonly List<Tween> tweens = new List<Tween>();
        static readonly List<Tween> added = new List<Tween>();

        internal static void Add(Tween t) { added.Add(t); }
        public static void Clear() { tweens.Clear(); added.Clear(); }

        static float Eased(Ease ease, float t)
        {
            return ease == Ease.Linear ? t : 1 - (1 - t) * (1 - t);
        }

        public static void Update(float dt)
        {
            tweens.AddRange(added);
            added.Clear();
            foreach (var tw in tweens.ToList())
            {
                if (tw.killed || !tw.target) { tw.killed = true; continue; }
                tw.elapsed += dt;
                if (tw.elapsed < tw.delay) continue;
                if (!tw.started) { tw.started = true; tw.Startup(); }
                float t = tw.elapsed - tw.delay;
                int lap = tw.duration <= 0 ? int.MaxValue : (int)(t / tw.duration);
                if (tw.duration <= 0 || (tw.loops >= 0 && lap >= Math.Max(tw.loops, 1)))
                {
                    Complete(tw);
                    continue;
                }
                float frac = (t - lap * tw.duration) / tw.duration;
                if (tw.loopType == LoopType.Yoyo && lap % 2 == 1) frac = 1 - frac;
                tw.Apply(Eased(tw.ease, frac));
            }
            tweens.RemoveAll(t => t.killed);
        }

        internal static void Complete(Tween tw)
        {
            if (!tw.started) { tw.started = true; tw.Startup(); }
            tw.Apply(tw.loopType == LoopType.Yoyo && tw.loops > 0 && tw.loops % 2 == 0 ? 0 : 1);
            tw.killed = true;
            try { tw.onComplete?.Invoke(); }
            catch (Exception e) { Debug.LogException(e); }
        }

        internal static List<Tween> Alive(object target)
        {
            return tweens.Concat(added).Where(t => !t.killed && ReferenceEquals(t.target, target)).ToList();
        }

        internal static int CompleteAll(UnityEngine.Object target)
        {
            var list = Alive(target);
            foreach (var t in list) Complete(t);
            return list.Count;
        }
    }

    public static class DOTween
    {
        public static bool IsTweening(object targetOrId)
        {
            return TweenManager.Alive(targetOrId).Count > 0;
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; return t; }
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
        public static T SetLoops<T>(this T t, int loops) where T : Tween { t.loops = loops; return t; }
        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween { t.loops = loops; t.loopType = loopType; return t; }
        /// <summary>
        /// The flag is ignored, so a tween is still marked killed when it completes. In DOTween,
        /// SetAutoKill(false) keeps a completed tween alive so it can be replayed.
        /// </summary>
        public static T SetAutoKill<T>(this T t, bool autoKillOnCompletion = true) where T : Tween { return t; }
        /// <summary>
        /// isRelative is ignored, so the end value is always used as an absolute start. DOTween
        /// with isRelative true starts from the current value plus that amount.
        /// </summary>
        public static Tweener From(this Tweener t, bool isRelative) { t.isFrom = true; return t; }
    }

    public static class ShortcutExtensions
    {
        static Tweener Move(Transform target, Func<Vector3, float[]> read, Func<Vector3, float[], Vector3> write, float[] end, float duration)
        {
            return new Tweener(target, () => read(target.localPosition), v => target.localPosition = write(target.localPosition, v), end, duration);
        }

        /// <summary>
        /// snapping is ignored; DOTween with snapping true rounds the moved values to whole
        /// numbers.
        /// </summary>
        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return Move(target, p => new[] { p.x, p.y, p.z }, (p, v) => new Vector3(v[0], v[1], v[2]), new[] { endValue.x, endValue.y, endValue.z }, duration);
        }

        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return Move(target, p => new[] { p.x }, (p, v) => new Vector3(v[0], p.y, p.z), new[] { endValue }, duration);
        }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return Move(target, p => new[] { p.y }, (p, v) => new Vector3(p.x, v[0], p.z), new[] { endValue }, duration);
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return new Tweener(target, () => new[] { target.localScale.x, target.localScale.y, target.localScale.z },
                v => target.localScale = new Vector3(v[0], v[1], v[2]), new[] { endValue, endValue, endValue }, duration);
        }

        public static Tweener DOFade(this Graphic target, float endValue, float duration)
        {
            return new Tweener(target, () => new[] { target.color.a }, v =>
            {
                var c = target.color;
                c.a = v[0];
                target.color = c;
            }, new[] { endValue }, duration);
        }

        /// <summary>Kills every tween of the target where it stands; returns how many.</summary>
        public static int DOKill(this Component target)
        {
            var list = TweenManager.Alive(target);
            foreach (var t in list) t.killed = true;
            return list.Count;
        }

        /// <summary>Completes every tween of the target at once; returns how many.</summary>
        public static int DOComplete(this Component target, bool withCallbacks = false)
        {
            return TweenManager.CompleteAll(target);
        }
    }
}
