// Stand-in for the DOTween tweening library (DG.Tweening): real tweens advanced by the engine
// stand-in every frame in scaled game time, with the shortcuts, sequences, eases, loops, ids,
// Kill and OnComplete that the scripts use.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();
    /// <summary>
    /// Holds only the eases used here; DOTween's own Ease has many more members, so the numeric
    /// values differ from it.
    /// </summary>
    public enum Ease { Unset, Linear, OutQuad, InExpo, OutExpo, OutCubic, InOutCubic, InElastic, InOutBounce }
    public enum LoopType { Restart, Yoyo }
    public enum LogBehaviour { Default, Verbose, ErrorsOnly }
    public enum RotateMode { Fast, FastBeyond360, WorldAxisAdd, LocalAxisAdd }
    public enum PathType { Linear, CatmullRom }
    public enum PathMode { Ignore, Full3D, TopDown2D, Sidescroller2D }

    public interface IDOTweenInit { IDOTweenInit SetCapacity(int tweenersCapacity, int sequencesCapacity); }

    public abstract class Tween
    {
        internal object m_id;
        internal float m_elapsed;
        internal int m_loops = 1;
        internal LoopType m_loopType;
        internal Ease m_ease = Ease.OutQuad;
        internal TweenCallback m_onComplete;
        internal bool m_killed, m_started, m_completed;

        internal abstract float Duration { get; }
        internal float FullDuration => m_loops < 0 ? float.PositiveInfinity : Duration * m_loops;

        /// <summary>Moves this tween to the given time (delay excluded); true once it has completed.</summary>
        internal bool GoTo(float time)
        {
            if (!m_started) { m_started = true; Begin(); }
            float d = Duration;
            if (d <= 0f) { Apply(1f, 0); return Complete(); }
            int loop = (int)Math.Floor(time / d);
            bool done = m_loops >= 0 && loop >= m_loops;
            if (done) loop = m_loops - 1;
            float local = done ? d : time - loop * d;
            Apply(local / d, loop);
            return done && Complete();
        }

        bool Complete()
        {
            if (!m_completed) { m_completed = true; m_onComplete?.Invoke(); }
            return true;
        }

        internal virtual void Begin() { }
        internal abstract void Apply(float fraction, int loop);

        internal bool Advance(float dt)
        {
            m_elapsed += dt;
            return GoTo(m_elapsed);
        }

    }

    public sealed class Tweener : Tween
    {
        readonly float m_duration;
        readonly Action<float, int> m_applier;
        readonly Action m_begin;
        internal Tweener(float duration, Action begin, Action<float, int> applier) { m_duration = duration; m_begin = begin; m_applier = applier; }
        internal override float Duration => m_duration;
        internal override void Begin() => m_begin?.Invoke();
        internal override void Apply(float fraction, int loop)
        {
            if (m_loopType == LoopType.Yoyo && loop % 2 == 1) fraction = 1f - fraction;
            m_applier(EaseFunctions.Evaluate(m_ease, fraction), loop);
        }
    }

    public sealed class Sequence : Tween
    {
        internal readonly List<(float at, Tween tween)> m_items = new List<(float, Tween)>();
        internal float m_length;
        internal Sequence() { m_ease = Ease.Linear; }
        internal override float Duration => m_length;
        internal override void Apply(float fraction, int loop)
        {
            float time = fraction * m_length;
            foreach (var item in m_items)
            {
                if (time >= item.at && !item.tween.m_killed && !item.tween.m_completed) item.tween.GoTo(time - item.at);
            }
        }

        internal void Add(float at, Tween t)
        {
            DOTween.Detach(t);
            m_items.Add((at, t));
            m_length = Math.Max(m_length, at + t.FullDuration);
        }
    }

    public static class DOTween
    {
        static readonly List<Tween> s_tweens = new List<Tween>();
        static bool s_hooked;

        /// <summary>
        /// SetCapacity ignores both sizes here; DOTween uses them to presize its tween pools.
        /// </summary>
        class Init_ : IDOTweenInit { public IDOTweenInit SetCapacity(int a, int b) => this; }
        /// <summary>
        /// All three arguments are ignored here: tweens are never recycled, and errors in Update
        /// are always caught as in safe mode, whatever useSafeMode says.
        /// </summary>
        public static IDOTweenInit Init(bool? recycleAllByDefault = null, bool? useSafeMode = null, LogBehaviour? logBehaviour = null) { Hook(); return new Init_(); }

        static void Hook()
        {
            if (s_hooked) return;
            s_hooked = true;
            Engine.LateFrame += () => Update(Time.deltaTime);
            Engine.ResetHooks += () => { s_tweens.Clear(); s_hooked = false; };
        }

        internal static T Add<T>(T t) where T : Tween { Hook(); s_tweens.Add(t); return t; }
        internal static void Detach(Tween t) => s_tweens.Remove(t);

        public static Sequence Sequence() => Add(new Sequence());

        /// <summary>Kills every running tween whose id equals the given one.</summary>
        public static int Kill(object id, bool complete = false)
        {
            // Matches ids only; DOTween's Kill also kills tweens whose target is the given object.
            var found = s_tweens.Where(t => Equals(t.m_id, id)).ToList();
            foreach (var t in found) KillTween(t, complete);
            return found.Count;
        }

        internal static void KillTween(Tween t, bool complete)
        {
            if (t.m_killed) return;
            if (complete && t.m_loops >= 0) t.GoTo(t.FullDuration);
            t.m_killed = true;
            s_tweens.Remove(t);
        }

        /// <summary>The number of tweens running, for the host and tests.</summary>
        public static int TotalPlayingTweens() => s_tweens.Count;

        internal static void Update(float dt)
        {
            foreach (var t in s_tweens.ToList())
            {
                if (t.m_killed) continue;
                try
                {
                    if (t.Advance(dt)) KillTween(t, false);
                }
                catch (Exception e)
                {
                    // As DOTween's safe mode: a tween whose target is gone is killed.
                    Debug.LogWarning("DOTween: a tween's target is gone: " + e.Message);
                    KillTween(t, false);
                }
            }
        }
    }

    static class EaseFunctions
    {
        public static float Evaluate(Ease ease, float t)
        {
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.InExpo: return t == 0 ? 0 : (float)Math.Pow(2, 10 * (t - 1));
                case Ease.OutExpo: return t == 1 ? 1 : 1 - (float)Math.Pow(2, -10 * t);
                case Ease.OutCubic: { float u = t - 1; return u * u * u + 1; }
                case Ease.InOutCubic: return t < 0.5f ? 4 * t * t * t : 1 + 4 * (t - 1) * (t - 1) * (t - 1);
                case Ease.InElastic:
                    if (t == 0 || t == 1) return t;
                    return -(float)(Math.Pow(2, 10 * (t - 1)) * Math.Sin((t - 1.075) * 2 * Math.PI / 0.3));
                case Ease.InOutBounce: return t < 0.5f ? (1 - OutBounce(1 - 2 * t)) / 2 : (1 + OutBounce(2 * t - 1)) / 2;
                default: return 1 - (1 - t) * (1 - t);
            }
        }

        static float OutBounce(float t)
        {
            const float n = 7.5625f, d = 2.75f;
            if (t < 1 / d) return n * t * t;
            if (t < 2 / d) { t -= 1.5f / d; return n * t * t + 0.75f; }
            if (t < 2.5 / d) { t -= 2.25f / d; return n * t * t + 0.9375f; }
            t -= 2.625f / d; return n * t * t + 0.984375f;
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetId<T>(this T t, object id) where T : Tween { t.m_id = id; return t; }
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.m_ease = ease; return t; }
        public static T SetLoops<T>(this T t, int loops, LoopType loopType = LoopType.Restart) where T : Tween { t.m_loops = loops == 0 ? 1 : loops; t.m_loopType = loopType; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.m_onComplete = action; return t; }
        public static Sequence Append(this Sequence s, Tween t) { s.Add(s.m_length, t); return s; }
        public static Sequence Insert(this Sequence s, float atPosition, Tween t) { s.Add(atPosition, t); return s; }
        public static Sequence PrependInterval(this Sequence s, float interval)
        {
            for (int i = 0; i < s.m_items.Count; i++) s.m_items[i] = (s.m_items[i].at + interval, s.m_items[i].tween);
            s.m_length += interval;
            return s;
        }
    }

    public static class ShortcutExtensions
    {
        static Tweener To<T>(Func<T> getter, Action<T> setter, Func<T, T> endFrom, float duration, Func<T, T, float, T> lerp)
        {
            T start = default, end = default;
            return DOTween.Add(new Tweener(duration, () => { start = getter(); end = endFrom(start); }, (f, loop) => setter(lerp(start, end, f))));
        }
        static Tweener Move(Func<Vector3> get, Action<Vector3> set, Func<Vector3, Vector3> end, float duration) =>
            To(get, set, end, duration, Vector3.LerpUnclamped);

        public static Tweener DOScale(this Transform t, Vector3 endValue, float duration) =>
            Move(() => t.localScale, v => t.localScale = v, s => endValue, duration);
        /// <summary>
        /// snapping is ignored here, as in the other move shortcuts; DOTween rounds the values to
        /// whole numbers when it is true.
        /// </summary>
        public static Tweener DOMove(this Transform t, Vector3 endValue, float duration, bool snapping = false) =>
            Move(() => t.position, v => t.position = v, s => endValue, duration);
        public static Tweener DOMoveX(this Transform t, float endValue, float duration, bool snapping = false) =>
            Move(() => t.position, v => t.position = v, s => new Vector3(endValue, s.y, s.z), duration);
        public static Tweener DOMoveY(this Transform t, float endValue, float duration, bool snapping = false) =>
            Move(() => t.position, v => t.position = new Vector3(t.position.x, v.y, t.position.z), s => new Vector3(s.x, endValue, s.z), duration);
        public static Tweener DOLocalMove(this Transform t, Vector3 endValue, float duration, bool snapping = false) =>
            Move(() => t.localPosition, v => t.localPosition = v, s => endValue, duration);
        public static Tweener DOLocalMoveX(this Transform t, float endValue, float duration, bool snapping = false) =>
            Move(() => t.localPosition, v => t.localPosition = new Vector3(v.x, t.localPosition.y, t.localPosition.z), s => new Vector3(endValue, s.y, s.z), duration);
        public static Tweener DOLocalMoveY(this Transform t, float endValue, float duration, bool snapping = false) =>
            Move(() => t.localPosition, v => t.localPosition = new Vector3(t.localPosition.x, v.y, t.localPosition.z), s => new Vector3(s.x, endValue, s.z), duration);

        public static Tweener DOLocalRotate(this Transform t, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast) =>
            To(() => Signed(t.localEulerAngles), v => t.localRotation = Quaternion.Euler(v), s =>
            {
                // WorldAxisAdd is treated like LocalAxisAdd here and is added to the local Euler
                // angles; DOTween applies that rotation around world axes.
                if (mode == RotateMode.LocalAxisAdd || mode == RotateMode.WorldAxisAdd) return s + endValue;
                if (mode == RotateMode.FastBeyond360) return endValue;
                return new Vector3(s.x + Shortest(endValue.x - s.x), s.y + Shortest(endValue.y - s.y), s.z + Shortest(endValue.z - s.z));
            }, duration, Vector3.LerpUnclamped);

        static Vector3 Signed(Vector3 e) => new Vector3(Shortest(e.x), Shortest(e.y), Shortest(e.z));
        static float Shortest(float d) { d = Mathf.Repeat(d, 360f); return d > 180f ? d - 360f : d; }

        /// <summary>Along the waypoints, piecewise straight from the start position.</summary>
        public static Tweener DOLocalPath(this Transform t, Vector3[] path, float duration, PathType pathType = PathType.Linear, PathMode pathMode = PathMode.Full3D, int resolution = 10)
        {
            // pathType, pathMode and resolution are ignored: a CatmullRom path still runs in
            // straight segments, and each segment gets an equal share of the time, whereas DOTween
            // curves CatmullRom paths and moves at constant speed along the path's length.
            Vector3 start = default;
            return DOTween.Add(new Tweener(duration, () => start = t.localPosition, (f, loop) =>
            {
                var points = new[] { start }.Concat(path).ToArray();
                float x = f * (points.Length - 1);
                int i = Math.Min((int)x, points.Length - 2);
                t.localPosition = Vector3.LerpUnclamped(points[i], points[i + 1], x - i);
            }));
        }

        public static Tweener DOColor(this Material m, Color endValue, float duration) =>
            To(() => m.color, c => m.color = c, s => endValue, duration, (a, b, f) => new Color(a.r + (b.r - a.r) * f, a.g + (b.g - a.g) * f, a.b + (b.b - a.b) * f, a.a + (b.a - a.a) * f));
    }
}
