// Stands in for DOTween's static entry points (DOTween, DOVirtual) and its update loop, run as a frame hook of the stand-in engine.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;

namespace DG.Tweening
{
    public interface IDOTweenInit
    {
        IDOTweenInit SetCapacity(int tweenersCapacity, int sequencesCapacity);
    }

    public static class DOTween
    {
        public static readonly string Version = "stand-in";
        public static float timeScale = 1f;
        public static bool useSafeMode = true;
        /// <summary>
        /// Nothing in this stub reads this flag, and the frame hook always passes Time.deltaTime.
        /// DOTween switches to Time.smoothDeltaTime when it is set.
        /// </summary>
        public static bool useSmoothDeltaTime;
        public static bool showUnityEditorReport;
        public static LogBehaviour logBehaviour = LogBehaviour.ErrorsOnly;
        public static bool defaultRecyclable;
        public static AutoPlay defaultAutoPlay = AutoPlay.All;
        public static bool defaultAutoKill = true;
        public static LoopType defaultLoopType = LoopType.Restart;
        public static Ease defaultEaseType = Ease.OutQuad;
        public static float defaultEaseOvershootOrAmplitude = 1.70158f;
        public static float defaultEasePeriod;
        public static UpdateType defaultUpdateType = UpdateType.Normal;
        public static bool defaultTimeScaleIndependent;
        internal static bool initialized;

        sealed class InitResult : IDOTweenInit
        {
            /// <summary>
            /// Both capacities are ignored here, while DOTween grows its tweener and sequence pools
            /// to these sizes.
            /// </summary>
            public IDOTweenInit SetCapacity(int tweenersCapacity, int sequencesCapacity) => this;
        }

        public static IDOTweenInit Init(bool? recycleAllByDefault = null, bool? useSafeMode = null, LogBehaviour? logBehaviour = null)
        {
            initialized = true;
            if (recycleAllByDefault.HasValue) defaultRecyclable = recycleAllByDefault.Value;
            if (useSafeMode.HasValue) DOTween.useSafeMode = useSafeMode.Value;
            if (logBehaviour.HasValue) DOTween.logBehaviour = logBehaviour.Value;
            Manager.Hook();
            return new InitResult();
        }


        /// <summary>Kills every tween without callbacks.</summary>
        public static void Clear(bool destroy = false) => Manager.Clear();
        /// <summary>
        /// This stub pools no tweens, so there is nothing to clear and defaultRecyclable has no
        /// effect. DOTween empties its pool of recycled tweens here.
        /// </summary>
        public static void ClearCachedTweens() { }

        internal static void Warn(string message)
        {
            if (logBehaviour != LogBehaviour.ErrorsOnly) UnityEngine.Debug.LogWarning("DOTween: " + message);
        }
        internal static void Error(Exception e) => UnityEngine.Debug.LogError("DOTween: a tween callback failed: " + e);

        // ---------------------------------------------------------------- making tweens

        public static Sequence Sequence()
        {
            var s = new Sequence();
            Setup(s, 0f);
            return s;
        }

        internal static void Setup(Tween t, float duration)
        {
            t.duration = duration < 0f ? 0f : duration;
            t.autoKill = defaultAutoKill;
            t.loopType = defaultLoopType;
            if (!(t is Sequence)) { t.easeType = defaultEaseType; }
            t.easeOvershootOrAmplitude = defaultEaseOvershootOrAmplitude;
            t.easePeriod = defaultEasePeriod;
            t.updateType = defaultUpdateType;
            t.isIndependentUpdate = defaultTimeScaleIndependent;
            bool play = defaultAutoPlay == AutoPlay.All
                || defaultAutoPlay == AutoPlay.AutoPlaySequences && t is Sequence
                || defaultAutoPlay == AutoPlay.AutoPlayTweeners && !(t is Sequence);
            t.isPlaying = play;
            Manager.Add(t);
        }

        internal static TweenerCore<T1, T2, TO> Make<T1, T2, TO>(DOGetter<T1> getter, DOSetter<T1> setter, T2 endValue, float duration,
            Func<T1, T2> toT2, Func<T2, T2, T2> add, Func<T2, T2, T2> sub,
            Func<TweenerCore<T1, T2, TO>, T2, T2, float, T1> evaluate) where TO : struct
        {
            var t = new TweenerCore<T1, T2, TO>
            {
                getter = getter, setter = setter, endValue = endValue,
                toT2 = toT2, add = add, sub = sub, evaluate = evaluate,
            };
            Setup(t, duration);
            return t;
        }

        internal static float Lerp(float a, float b, float t) => a + (b - a) * t;
        internal static Vector2 Lerp(Vector2 a, Vector2 b, float t) => new Vector2(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t);
        internal static Vector3 Lerp(Vector3 a, Vector3 b, float t) => new Vector3(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t);
        internal static Vector4 Lerp(Vector4 a, Vector4 b, float t) => new Vector4(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t, a.w + (b.w - a.w) * t);
        internal static Color Lerp(Color a, Color b, float t) => new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);

        static float Snap(float v, bool snapping) => snapping ? (float)Math.Round(v) : v;
        static Vector3 Snap(Vector3 v, bool snapping) => snapping ? new Vector3((float)Math.Round(v.x), (float)Math.Round(v.y), (float)Math.Round(v.z)) : v;

        internal static Vector3 Constrain(Vector3 current, Vector3 value, AxisConstraint axis)
        {
            switch (axis)
            {
                case AxisConstraint.X: current.x = value.x; return current;
                case AxisConstraint.Y: current.y = value.y; return current;
                case AxisConstraint.Z: current.z = value.z; return current;
                default: return value;
            }
        }

        public static TweenerCore<float, float, FloatOptions> To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
            => Make<float, float, FloatOptions>(getter, setter, endValue, duration, v => v, (a, b) => a + b, (a, b) => a - b,
                (tw, a, b, f) => Snap(Lerp(a, b, f), tw.plugOptions.snapping));

        public static TweenerCore<double, double, NoOptions> To(DOGetter<double> getter, DOSetter<double> setter, double endValue, float duration)
            => Make<double, double, NoOptions>(getter, setter, endValue, duration, v => v, (a, b) => a + b, (a, b) => a - b,
                (tw, a, b, f) => a + (b - a) * f);

        public static TweenerCore<int, int, NoOptions> To(DOGetter<int> getter, DOSetter<int> setter, int endValue, float duration)
            => Make<int, int, NoOptions>(getter, setter, endValue, duration, v => v, (a, b) => a + b, (a, b) => a - b,
                (tw, a, b, f) => (int)Math.Round(a + (b - a) * (double)f));

        public static TweenerCore<long, long, NoOptions> To(DOGetter<long> getter, DOSetter<long> setter, long endValue, float duration)
            => Make<long, long, NoOptions>(getter, setter, endValue, duration, v => v, (a, b) => a + b, (a, b) => a - b,
                (tw, a, b, f) => (long)Math.Round(a + (b - a) * (double)f));

        public static TweenerCore<Vector2, Vector2, VectorOptions> To(DOGetter<Vector2> getter, DOSetter<Vector2> setter, Vector2 endValue, float duration)
            => Make<Vector2, Vector2, VectorOptions>(getter, setter, endValue, duration, v => v,
                (a, b) => new Vector2(a.x + b.x, a.y + b.y), (a, b) => new Vector2(a.x - b.x, a.y - b.y),
                (tw, a, b, f) =>
                {
                    var v = (Vector2)Constrain((Vector2)tw.getter(), Lerp(a, b, f), tw.plugOptions.axisConstraint);
                    return tw.plugOptions.snapping ? new Vector2((float)Math.Round(v.x), (float)Math.Round(v.y)) : v;
                });

        public static TweenerCore<Vector3, Vector3, VectorOptions> To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration)
            => Make<Vector3, Vector3, VectorOptions>(getter, setter, endValue, duration, v => v,
                (a, b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z), (a, b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z),
                (tw, a, b, f) => Snap(tw.plugOptions.axisConstraint == AxisConstraint.None ? Lerp(a, b, f) : Constrain(tw.getter(), Lerp(a, b, f), tw.plugOptions.axisConstraint), tw.plugOptions.snapping));

        public static TweenerCore<Vector4, Vector4, VectorOptions> To(DOGetter<Vector4> getter, DOSetter<Vector4> setter, Vector4 endValue, float duration)
            => Make<Vector4, Vector4, VectorOptions>(getter, setter, endValue, duration, v => v,
                (a, b) => new Vector4(a.x + b.x, a.y + b.y, a.z + b.z, a.w + b.w), (a, b) => new Vector4(a.x - b.x, a.y - b.y, a.z - b.z, a.w - b.w),
                (tw, a, b, f) => Lerp(a, b, f));

        public static TweenerCore<Quaternion, Vector3, QuaternionOptions> To(DOGetter<Quaternion> getter, DOSetter<Quaternion> setter, Vector3 endValue, float duration)
            => Rotation(getter, setter, endValue, duration, RotateMode.Fast);

        internal static TweenerCore<Quaternion, Vector3, QuaternionOptions> Rotation(DOGetter<Quaternion> getter, DOSetter<Quaternion> setter, Vector3 endValue, float duration, RotateMode mode)
        {
            Quaternion origin = Quaternion.identity;
            var t = Make<Quaternion, Vector3, QuaternionOptions>(getter, setter, endValue, duration, q => q.eulerAngles,
                (a, b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z), (a, b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z),
                (tw, a, b, f) =>
                {
                    switch (tw.plugOptions.rotateMode)
                    {
                        case RotateMode.WorldAxisAdd: return Quaternion.Euler(Lerp(Vector3.zero, b, f)) * origin;
                        case RotateMode.LocalAxisAdd: return origin * Quaternion.Euler(Lerp(Vector3.zero, b, f));
                        default: return Quaternion.Euler(Lerp(a, b, f));
                    }
                });
            t.plugOptions.rotateMode = mode;
            t.onStartup = tw =>
            {
                origin = tw.getter();
                if (tw.plugOptions.rotateMode == RotateMode.Fast && !tw.isRelative)
                {
                    // the shortest way round on each axis
                    Vector3 s = tw.startValue, e = tw.endValue;
                    tw.endValue = new Vector3(s.x + Shortest(e.x - s.x), s.y + Shortest(e.y - s.y), s.z + Shortest(e.z - s.z));
                }
                tw.changeValue = tw.endValue - tw.startValue;
            };
            return t;
        }

        static float Shortest(float d)
        {
            d %= 360f;
            if (d > 180f) d -= 360f; else if (d < -180f) d += 360f;
            return d;
        }

        public static TweenerCore<Color, Color, ColorOptions> To(DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration)
            => Make<Color, Color, ColorOptions>(getter, setter, endValue, duration, v => v,
                (a, b) => new Color(a.r + b.r, a.g + b.g, a.b + b.b, a.a + b.a), (a, b) => new Color(a.r - b.r, a.g - b.g, a.b - b.b, a.a - b.a),
                (tw, a, b, f) =>
                {
                    if (!tw.plugOptions.alphaOnly) return Lerp(a, b, f);
                    Color c = tw.getter(); c.a = a.a + (b.a - a.a) * f; return c;
                });

        public static TweenerCore<Rect, Rect, RectOptions> To(DOGetter<Rect> getter, DOSetter<Rect> setter, Rect endValue, float duration)
            => Make<Rect, Rect, RectOptions>(getter, setter, endValue, duration, v => v,
                (a, b) => new Rect(a.x + b.x, a.y + b.y, a.width + b.width, a.height + b.height),
                (a, b) => new Rect(a.x - b.x, a.y - b.y, a.width - b.width, a.height - b.height),
                (tw, a, b, f) => new Rect(Lerp(a.x, b.x, f), Lerp(a.y, b.y, f), Lerp(a.width, b.width, f), Lerp(a.height, b.height, f)));

        public static TweenerCore<Color, Color, ColorOptions> ToAlpha(DOGetter<Color> getter, DOSetter<Color> setter, float endValue, float duration)
        {
            var t = To(getter, setter, new Color(0f, 0f, 0f, endValue), duration);
            t.plugOptions.alphaOnly = true;
            t.onStartup = tw =>
            {
                Color c = tw.startValue; c.a = tw.isRelative ? tw.startValue.a + endValue : endValue;
                tw.endValue = new Color(tw.startValue.r, tw.startValue.g, tw.startValue.b, c.a);
                tw.changeValue = tw.endValue - tw.startValue;
            };
            t.isRelative = false;
            return t;
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> ToAxis(DOGetter<Vector3> getter, DOSetter<Vector3> setter, float endValue, float duration, AxisConstraint axisConstraint = AxisConstraint.X)
        {
            var t = To(getter, setter, Vector3.zero, duration);
            t.plugOptions.axisConstraint = axisConstraint;
            t.onStartup = tw =>
            {
                Vector3 e = tw.startValue;
                float v = endValue;
                switch (axisConstraint)
                {
                    case AxisConstraint.Y: e.y = tw.isRelative ? e.y + v : v; break;
                    case AxisConstraint.Z: e.z = tw.isRelative ? e.z + v : v; break;
                    default: e.x = tw.isRelative ? e.x + v : v; break;
                }
                tw.endValue = e;
                tw.changeValue = e - tw.startValue;
            };
            return t;
        }

        /// <summary>A tween that calls onUpdate with its fraction (0..1) on every update of its duration and changes nothing itself.</summary>
        public static Tweener TweenDummy(float duration, TweenCallback<float> onUpdate)
        {
            var t = new FuncTweener { apply = (eased, raw) => onUpdate?.Invoke(eased) };
            Setup(t, duration);
            t.easeType = Ease.Linear;
            return t;
        }

        /// <summary>Shakes a vector value around where it is, ending where it started.</summary>
        public static Tweener Shake(DOGetter<Vector3> getter, DOSetter<Vector3> setter, float duration, float strength = 3f, int vibrato = 10, float randomness = 90f, bool ignoreZAxis = true, bool fadeOut = true)
            => Shake(getter, setter, duration, new Vector3(strength, strength, strength), vibrato, randomness, ignoreZAxis, fadeOut);

        public static Tweener Shake(DOGetter<Vector3> getter, DOSetter<Vector3> setter, float duration, Vector3 strength, int vibrato = 10, float randomness = 90f, bool fadeOut = true)
            => Shake(getter, setter, duration, strength, vibrato, randomness, false, fadeOut);

        internal static Tweener Shake(DOGetter<Vector3> getter, DOSetter<Vector3> setter, float duration, Vector3 strength, int vibrato, float randomness, bool ignoreZAxis, bool fadeOut)
        {
            Vector3 origin = Vector3.zero;
            Vector3[] points = null;
            var t = new FuncTweener();
            t.start = () =>
            {
                origin = getter();
                int n = Math.Max(2, (int)(vibrato * Math.Max(duration, 0.01f)));
                points = new Vector3[n + 1];
                var rnd = new System.Random(unchecked(Environment.TickCount + n));
                double angle = rnd.NextDouble() * 360.0;
                for (int i = 0; i < n; i++)
                {
                    float k = fadeOut ? 1f - (float)i / n : 1f;
                    angle += 180.0 + (rnd.NextDouble() * 2 - 1) * randomness;
                    double rad = angle * Math.PI / 180.0;
                    float x = (float)Math.Cos(rad), y = (float)Math.Sin(rad);
                    float z = ignoreZAxis ? 0f : (float)(rnd.NextDouble() * 2 - 1);
                    points[i] = new Vector3(x * strength.x * k, y * strength.y * k, z * strength.z * k);
                }
                points[n] = Vector3.zero;
            };
            t.apply = (eased, raw) =>
            {
                float p = Math.Clamp(eased, 0f, 1f) * (points.Length - 1);
                int i = Math.Min((int)p, points.Length - 2);
                Vector3 off = Lerp(points[i], points[i + 1], p - i);
                if (raw >= 1f) off = Vector3.zero;
                setter(origin + off);
            };
            Setup(t, duration);
            t.easeType = Ease.Linear;
            return t;
        }

        // ---------------------------------------------------------------- control by target or id

        static bool Matches(Tween t, object targetOrId) =>
            targetOrId == null ? false : Equals(t.target, targetOrId) || Equals(t.id, targetOrId) || targetOrId is string s && t.stringId == s || targetOrId is int i && t.intId == i;

        static int ForEach(object targetOrId, Action<Tween> action)
        {
            int n = 0;
            foreach (var t in Manager.Snapshot())
            {
                if (!t.active || t.isSequenced || !Matches(t, targetOrId)) continue;
                action(t); n++;
            }
            return n;
        }

        public static int Kill(object targetOrId, bool complete = false) => ForEach(targetOrId, t => t.Kill(complete));
        public static int Complete(object targetOrId, bool withCallbacks = false) => ForEach(targetOrId, t => t.Complete(withCallbacks));
        public static int TogglePause(object targetOrId) => ForEach(targetOrId, t => t.TogglePause());

        public static bool IsTweening(object targetOrId, bool alsoCheckIfIsPlaying = false)
        {
            foreach (var t in Manager.Snapshot())
                if (t.active && !t.isSequenced && Matches(t, targetOrId) && (!alsoCheckIfIsPlaying || t.isPlaying)) return true;
            return false;
        }

        /// <summary>The playing tweens, or null when there are none.</summary>
        public static List<Tween> PlayingTweens(List<Tween> fillableList = null) => Collect(fillableList, t => t.isPlaying);
        /// <summary>The paused tweens, or null when there are none.</summary>
        public static List<Tween> PausedTweens(List<Tween> fillableList = null) => Collect(fillableList, t => !t.isPlaying);

        static List<Tween> Collect(List<Tween> list, Func<Tween, bool> which)
        {
            if (list != null) list.Clear();
            foreach (var t in Manager.Snapshot())
            {
                if (!t.active || t.isSequenced || !which(t)) continue;
                (list ??= new List<Tween>()).Add(t);
            }
            return list;
        }


        // ---------------------------------------------------------------- the update loop

        internal static class Manager
        {
            static readonly List<Tween> tweens = new List<Tween>();
            static bool hooked;
            static readonly Action hook = () => Step(Time.deltaTime, Time.unscaledDeltaTime, false);

            internal static void Hook()
            {
                if (hooked) return;
                hooked = true;
                UnityStandIn.Engine.AddFrameHook(hook);
            }

            internal static void Add(Tween t)
            {
                Hook();
                if (t.inManager) return;
                t.inManager = true;
                tweens.Add(t);
            }

            internal static void Remove(Tween t)
            {
                if (!t.inManager) return;
                t.inManager = false;
                tweens.Remove(t);
            }

            internal static Tween[] Snapshot() => tweens.ToArray();

            internal static void Clear()
            {
                foreach (var t in tweens) { t.active = false; t.isPlaying = false; t.inManager = false; }
                tweens.Clear();
            }

            internal static void Step(float dt, float udt, bool manual)
            {
                foreach (var t in Snapshot())
                {
                    if (!t.active || !t.isPlaying || t.isSequenced) continue;
                    // Only Manual is told apart here. Normal, Late and Fixed tweens all step on
                    // the same frame hook with the frame's delta. DOTween runs Late tweens in
                    // LateUpdate and Fixed tweens in FixedUpdate with the fixed delta.
                    if ((t.updateType == UpdateType.Manual) != manual) continue;
                    float d = (t.isIndependentUpdate ? udt : dt) * timeScale * t.timeScale;
                    t.Update(d);
                }
            }
        }
    }

    public static class DOVirtual
    {
        public static Tweener Float(float from, float to, float duration, TweenCallback<float> onVirtualUpdate)
        {
            float v = from;
            var t = DOTween.To(() => v, x => { v = x; onVirtualUpdate(x); }, to, duration);
            t.ChangeStartValue(from);
            return t;
        }




        /// <summary>Calls callback after delay seconds (a Sequence with one callback).</summary>
        public static Tween DelayedCall(float delay, TweenCallback callback, bool ignoreTimeScale = true)
        {
            var s = DOTween.Sequence();
            s.AppendInterval(delay).OnStepComplete(callback).SetUpdate(UpdateType.Normal, ignoreTimeScale);
            return s;
        }
    }
}
