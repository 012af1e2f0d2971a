// Stand-in for DOTween (DG.Tweening): tweens and sequences that advance with the frame loop,
// in game time or unscaled time, with the eases, loops, From, callbacks and kills src/ uses.
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening.Core;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public enum Ease { Unset, Linear, OutQuad, InQuart, OutQuart, OutCirc, InOutCubic, InExpo, InBack }
    public enum RotateMode { Fast, FastBeyond360, WorldAxisAdd, LocalAxisAdd }
    public enum LoopType { Restart, Yoyo, Incremental }

    public abstract class Tween
    {
        internal object target;
        internal float duration, elapsed;
        internal Ease ease = Ease.OutQuad;
        internal int loops = 1;
        internal LoopType loopType;
        internal bool unscaled, autoKill = true, started, nested;
        internal TweenCallback onComplete;
        public bool active { get; internal set; } = true;
        public bool IsComplete { get; internal set; }

        protected Tween() { DOTween.Add(this); }

        internal virtual void Startup() { }
        internal abstract void Apply(float linearT);

        /// <summary>Moves to the given time from the start, over all loops; returns true once complete.</summary>
        internal bool Goto(float time)
        {
            if (!started) { started = true; Startup(); }
            elapsed = time;
            if (duration <= 0) { Apply(1); return true; }
            int loop = (int)(time / duration);
            if (loops >= 0 && loop >= loops)
            {
                Apply(loopType == LoopType.Yoyo && loops % 2 == 0 ? 0 : 1);
                return true;
            }
            float local = (time - loop * duration) / duration;
            // LoopType.Incremental is handled like Restart here, so every loop begins again from
            // the same start value; in DOTween each Incremental loop carries on from where the
            // previous one ended.
            Apply(loopType == LoopType.Yoyo && loop % 2 == 1 ? 1 - local : local);
            return false;
        }

        internal void Update(float dt)
        {
            if (!active || IsComplete) return;
            if (Goto(elapsed + dt)) Complete();
        }

        internal void Complete()
        {
            IsComplete = true;
            onComplete?.Invoke();
            if (autoKill && !nested) active = false;
        }

        public void Kill(bool complete = false)
        {
            if (!active) return;
            if (complete && !IsComplete) { Goto(loops < 0 ? duration : duration * loops); Complete(); }
            active = false;
        }

        /// <summary>
        /// Returns the length of one loop only; DOTween's Duration() counts all loops by default,
        /// so a 0.5 s tween with SetLoops(3) gives 0.5 here but 1.5 there.
        /// </summary>
        public float Duration() => duration;
        public bool IsActive() => active;
    }

    public class Tweener : Tween
    {
        internal Action from;
        internal override void Apply(float t) { }
    }

    public sealed class Sequence : Tween
    {
        readonly List<(float at, Tween tween, TweenCallback call)> items = new List<(float, Tween, TweenCallback)>();
        float lastPos = -1;
        float End => items.Count == 0 ? 0 : items.Max(i => i.at + (i.tween == null ? 0 : Length(i.tween)));
        static float Length(Tween t) => t.loops < 0 ? float.PositiveInfinity : t.duration * t.loops;

        internal Sequence() { ease = Ease.Linear; }

        public Sequence Append(Tween t) => Insert(End, t);
        public Sequence Join(Tween t) => Insert(items.Count == 0 ? 0 : items[items.Count - 1].at, t);
        public Sequence Insert(float at, Tween t)
        {
            t.nested = true;
            items.Add((at, t, null));
            duration = Math.Max(duration, at + Length(t));
            return this;
        }
        public Sequence AppendInterval(float seconds) { duration = End + seconds; items.Add((duration, null, null)); return this; }
        public Sequence AppendCallback(TweenCallback c) { items.Add((duration, null, c)); return this; }
        public Sequence InsertCallback(float at, TweenCallback c) { items.Add((at, null, c)); duration = Math.Max(duration, at); return this; }

        internal override void Apply(float t)
        {
            float pos = DOTween.Eased(ease, t) * duration;
            foreach (var (at, tween, call) in items)
            {
                if (call != null)
                {
                    if (pos >= at && lastPos < at) call();
                    continue;
                }
                if (tween == null || !tween.active || pos < at && !tween.started) continue;
                if (tween.Goto(Math.Max(0, pos - at)) && !tween.IsComplete) tween.Complete();
            }
            // A loop restart runs every callback again.
            lastPos = t >= 1 ? -1 : pos;
        }
    }

    public static class DOTween
    {
        static readonly List<Tween> tweens = new List<Tween>();
        static bool hooked;

        internal static void Add(Tween t)
        {
            // Tweens advance in AfterFrame, after every LateUpdate, so LateUpdate here still sees
            // the previous step's tween values; DOTween moves normal-update tweens in its own
            // component's Update, before any LateUpdate.
            if (!hooked) { hooked = true; Engine.AfterFrame += Update; }
            tweens.Add(t);
        }

        static void Update(float dt, float unscaledDt)
        {
            // As in DOTween's safe mode, a tween whose target object was destroyed is killed.
            foreach (var t in tweens.Where(t => t.target is UnityEngine.Object o && !o && !ReferenceEquals(o, null))) t.active = false;
            foreach (var t in tweens.ToArray().Where(t => !t.nested && t.active))
            {
                // Safe mode again: a tween that fails on a missing object is logged and killed.
                try { t.Update(t.unscaled ? unscaledDt : dt); }
                catch (NullReferenceException e) { t.active = false; Debug.LogWarning("DOTween: tween killed, " + e.Message); }
            }
            tweens.RemoveAll(t => !t.active);
        }

        public static Sequence Sequence() => new Sequence();

        /// <summary>Kills every running tween on the given target; returns how many.</summary>
        public static int Kill(object target, bool complete = false)
        {
            var hit = tweens.Where(t => t.active && Equals(t.target, target)).ToList();
            foreach (var t in hit) t.Kill(complete);
            return hit.Count;
        }

        public static int TotalPlayingTweens() => tweens.Count(t => t.active && !t.IsComplete);

        internal static float Eased(Ease e, float t)
        {
            switch (e)
            {
                case Ease.Linear: return t;
                case Ease.InQuart: return t * t * t * t;
                case Ease.OutQuart: return 1 - (float)Math.Pow(1 - t, 4);
                case Ease.OutCirc: return (float)Math.Sqrt(1 - (t - 1) * (t - 1));
                case Ease.InOutCubic: return t < 0.5f ? 4 * t * t * t : 1 - (float)Math.Pow(-2 * t + 2, 3) / 2;
                case Ease.InExpo: return t <= 0 ? 0 : (float)Math.Pow(2, 10 * t - 10);
                case Ease.InBack: return 2.70158f * t * t * t - 1.70158f * t * t;
                default: return t * (2 - t);
            }
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease e) where T : Tween { t.ease = e; return t; }
        public static T SetUpdate<T>(this T t, bool ignoreTimeScale) where T : Tween { t.unscaled = ignoreTimeScale; return t; }
        /// <summary>
        /// Takes effect at any time and keeps 0 as given: with loops 0 the first Goto finds loop 0
        /// &gt;= 0 and jumps straight to the final value. DOTween ignores SetLoops once a tween has
        /// started and turns 0 into 1.
        /// </summary>
        public static T SetLoops<T>(this T t, int loops, LoopType type = LoopType.Restart) where T : Tween { t.loops = loops; t.loopType = type; return t; }
        public static T SetAutoKill<T>(this T t, bool autoKill = true) where T : Tween { t.autoKill = autoKill; return t; }
        public static T OnComplete<T>(this T t, TweenCallback c) where T : Tween { t.onComplete = c; return t; }
        /// <summary>Plays from the given value to the current one: the target jumps there at once.</summary>
        public static T From<T>(this T t) where T : Tweener { t.from(); return t; }
    }

    public static class ShortcutExtensions
    {
        static TweenerCore<Vector3> V3(object target, Func<Vector3> get, Action<Vector3> set, Vector3 end, float d) =>
            new TweenerCore<Vector3>(target, get, set, end, d, Vector3.LerpUnclamped);
        static TweenerCore<float> F(object target, Func<float> get, Action<float> set, float end, float d) =>
            new TweenerCore<float>(target, get, set, end, d, (a, b, t) => a + (b - a) * t);

        public static Tweener DOLocalMove(this Transform tr, Vector3 end, float d) => V3(tr, () => tr.localPosition, v => tr.localPosition = v, end, d);
        public static Tweener DOLocalMoveX(this Transform tr, float end, float d) =>
            F(tr, () => tr.localPosition.x, v => tr.localPosition = new Vector3(v, tr.localPosition.y, tr.localPosition.z), end, d);
        public static Tweener DOLocalMoveY(this Transform tr, float end, float d) =>
            F(tr, () => tr.localPosition.y, v => tr.localPosition = new Vector3(tr.localPosition.x, v, tr.localPosition.z), end, d);
        public static Tweener DOMove(this Transform tr, Vector3 end, float d) => V3(tr, () => tr.position, v => tr.position = v, end, d);
        public static Tweener DOMoveY(this Transform tr, float end, float d) =>
            F(tr, () => tr.position.y, v => tr.position = new Vector3(tr.position.x, v, tr.position.z), end, d);
        public static Tweener DOScale(this Transform tr, Vector3 end, float d) => V3(tr, () => tr.localScale, v => tr.localScale = v, end, d);
        public static Tweener DOScale(this Transform tr, float end, float d) => tr.DOScale(Vector3.one * end, d);

        public static Tweener DOLocalRotate(this Transform tr, Vector3 end, float d, RotateMode mode = RotateMode.Fast) =>
            Rotate(tr, () => tr.localEulerAngles, v => tr.localEulerAngles = v, end, d, mode);
        public static Tweener DORotate(this Transform tr, Vector3 end, float d, RotateMode mode = RotateMode.Fast) =>
            Rotate(tr, () => tr.eulerAngles, v => tr.eulerAngles = v, end, d, mode);

        static Tweener Rotate(Transform tr, Func<Vector3> get, Action<Vector3> set, Vector3 end, float d, RotateMode mode)
        {
            // Fast takes the shortest way round each axis; FastBeyond360 turns by the full amount given.
            var t = new TweenerCore<Vector3>(tr, get, set, end, d, Vector3.LerpUnclamped);
            // Only Fast rewrites the end. FastBeyond360, WorldAxisAdd and LocalAxisAdd all tween
            // to end as absolute Euler angles here, whereas DOTween's two AxisAdd modes add end to
            // the current rotation.
            if (mode == RotateMode.Fast)
                t.adjust = (start, e) => start + new Vector3(Short(e.x - start.x), Short(e.y - start.y), Short(e.z - start.z));
            return t;
        }
        static float Short(float a) { a %= 360; if (a > 180) a -= 360; if (a < -180) a += 360; return a; }

        public static Tweener DOFade(this Graphic g, float end, float d) =>
            F(g, () => g.color.a, a => { var c = g.color; c.a = a; g.color = c; }, end, d);
        public static Tweener DOColor(this Graphic g, Color end, float d) =>
            new TweenerCore<Color>(g, () => g.color, c => g.color = c, end, d, Color.LerpUnclamped);

        public static int DOKill(this Component target, bool complete = false) => DOTween.Kill(target, complete);
    }
}

namespace DG.Tweening.Core
{
    /// <summary>A tween of one value from its start (read when it starts) to an end value.</summary>
    public sealed class TweenerCore<T> : Tweener
    {
        readonly Func<T> get;
        readonly Action<T> set;
        readonly Func<T, T, float, T> lerp;
        T start, end;
        bool fromSet;
        internal Func<T, T, T> adjust;

        internal TweenerCore(object target, Func<T> get, Action<T> set, T end, float duration, Func<T, T, float, T> lerp)
        {
            this.target = target; this.get = get; this.set = set; this.end = end; this.duration = duration; this.lerp = lerp;
            from = () => { var to = get(); start = this.end; this.end = to; fromSet = true; set(start); };
        }

        internal override void Startup()
        {
            if (!fromSet) start = get();
            if (adjust != null) end = adjust(start, end);
        }

        internal override void Apply(float t) => set(lerp(start, end, DOTween.Eased(ease, t)));
    }
}
