// Stands in for DOTween's settings and control extensions (TweenSettingsExtensions, TweenExtensions) and TweenParams.
using System;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;

namespace DG.Tweening
{
    public static class TweenSettingsExtensions
    {
        public static T SetAutoKill<T>(this T t) where T : Tween => SetAutoKill(t, true);
        public static T SetAutoKill<T>(this T t, bool autoKillOnCompletion) where T : Tween { if (t != null && t.active) t.autoKill = autoKillOnCompletion; return t; }
        public static T SetTarget<T>(this T t, object target) where T : Tween { if (t != null && t.active) t.target = target; return t; }
        public static T SetLoops<T>(this T t, int loops) where T : Tween => SetLoops(t, loops, t == null ? LoopType.Restart : t.loopType);
        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            if (t == null || !t.active || t.isSequenced) return t;
            t.loops = loops < 0 ? -1 : loops == 0 ? 1 : loops;
            t.loopType = loopType;
            return t;
        }
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            if (t == null || !t.active) return t;
            t.easeType = ease == Ease.Unset ? DOTween.defaultEaseType : ease;
            t.customEase = null; t.customCurve = null;
            return t;
        }
        public static T SetEase<T>(this T t, Ease ease, float overshoot) where T : Tween { SetEase(t, ease); if (t != null && t.active) t.easeOvershootOrAmplitude = overshoot; return t; }
        public static T SetEase<T>(this T t, Ease ease, float amplitude, float period) where T : Tween
        {
            SetEase(t, ease);
            if (t != null && t.active) { t.easeOvershootOrAmplitude = amplitude; t.easePeriod = period; }
            return t;
        }
        public static T SetEase<T>(this T t, AnimationCurve animCurve) where T : Tween { if (t != null && t.active) { t.customCurve = animCurve; t.customEase = null; } return t; }
        public static T SetEase<T>(this T t, EaseFunction customEase) where T : Tween { if (t != null && t.active) { t.customEase = customEase; t.customCurve = null; } return t; }
        /// <summary>
        /// The tween keeps its current update type here, while DOTween's SetUpdate(bool) resets the
        /// tween to DOTween.defaultUpdateType.
        /// </summary>
        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween => SetUpdate(t, t == null ? UpdateType.Normal : t.updateType, isIndependentUpdate);
        /// <summary>
        /// This overload keeps the tween's current independent-update flag. DOTween has no such
        /// overload; its SetUpdate(UpdateType, bool isIndependentUpdate = false) turns the flag off
        /// when the bool is left out.
        /// </summary>
        public static T SetUpdate<T>(this T t, UpdateType updateType) where T : Tween => SetUpdate(t, updateType, t != null && t.isIndependentUpdate);
        public static T SetUpdate<T>(this T t, UpdateType updateType, bool isIndependentUpdate) where T : Tween
        {
            if (t != null && t.active) { t.updateType = updateType; t.isIndependentUpdate = isIndependentUpdate; }
            return t;
        }
        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            if (t == null || !t.active || t.isSequenced) return t;
            t.delay = delay > 0f ? delay : 0f;
            t.delayComplete = t.delay <= 0f;
            t.elapsedDelay = 0f;
            return t;
        }
        public static T SetRelative<T>(this T t) where T : Tween => SetRelative(t, true);
        public static T SetRelative<T>(this T t, bool isRelative) where T : Tween
        {
            if (t != null && t.active && !t.startupDone && !(t is Sequence)) t.isRelative = isRelative;
            return t;
        }

        public static T SetAs<T>(this T t, Tween asTween) where T : Tween
        {
            if (t == null || !t.active || asTween == null) return t;
            bool playing = t.isPlaying;
            t.CopySettingsFrom(asTween);
            t.isPlaying = playing;
            return t;
        }

        public static T SetAs<T>(this T t, TweenParams tweenParams) where T : Tween
        {
            if (t == null || !t.active || tweenParams == null) return t;
            tweenParams.ApplyTo(t);
            return t;
        }

        public static T OnStart<T>(this T t, TweenCallback action) where T : Tween { if (t != null && t.active) t.onStart = action; return t; }
        public static T OnPlay<T>(this T t, TweenCallback action) where T : Tween { if (t != null && t.active) t.onPlay = action; return t; }
        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween { if (t != null && t.active) t.onUpdate = action; return t; }
        public static T OnStepComplete<T>(this T t, TweenCallback action) where T : Tween { if (t != null && t.active) t.onStepComplete = action; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { if (t != null && t.active) t.onComplete = action; return t; }
        public static T OnKill<T>(this T t, TweenCallback action) where T : Tween { if (t != null && t.active) t.onKill = action; return t; }

        // ---------------------------------------------------------------- sequences

        public static Sequence Append(this Sequence s, Tween t) { if (s != null && s.active) s.AddTween(s.duration, t); return s; }
        public static Sequence Join(this Sequence s, Tween t) { if (s != null && s.active) s.AddTween(s.LastStart, t); return s; }
        public static Sequence Insert(this Sequence s, float atPosition, Tween t) { if (s != null && s.active) s.AddTween(atPosition, t); return s; }
        public static Sequence AppendInterval(this Sequence s, float interval) { if (s != null && s.active) { s.LastStart = s.duration; s.duration += interval > 0f ? interval : 0f; } return s; }
        public static Sequence PrependInterval(this Sequence s, float interval) { if (s != null && s.active && interval > 0f) s.Shift(interval); return s; }
        public static Sequence AppendCallback(this Sequence s, TweenCallback callback) { if (s != null && s.active && callback != null) s.AddCallback(s.duration, callback); return s; }
        public static Sequence InsertCallback(this Sequence s, float atPosition, TweenCallback callback) { if (s != null && s.active && callback != null) s.AddCallback(atPosition, callback); return s; }

        // ---------------------------------------------------------------- tweener options


        public static Tweener SetOptions(this TweenerCore<float, float, FloatOptions> t, bool snapping) { if (t != null && t.active) t.plugOptions.snapping = snapping; return t; }
        public static Tweener SetOptions(this TweenerCore<Vector2, Vector2, VectorOptions> t, bool snapping) { if (t != null && t.active) t.plugOptions.snapping = snapping; return t; }
        public static Tweener SetOptions(this TweenerCore<Vector2, Vector2, VectorOptions> t, AxisConstraint axisConstraint, bool snapping = false) { if (t != null && t.active) { t.plugOptions.axisConstraint = axisConstraint; t.plugOptions.snapping = snapping; } return t; }
        public static Tweener SetOptions(this TweenerCore<Vector3, Vector3, VectorOptions> t, bool snapping) { if (t != null && t.active) t.plugOptions.snapping = snapping; return t; }
        public static Tweener SetOptions(this TweenerCore<Vector3, Vector3, VectorOptions> t, AxisConstraint axisConstraint, bool snapping = false) { if (t != null && t.active) { t.plugOptions.axisConstraint = axisConstraint; t.plugOptions.snapping = snapping; } return t; }
        public static Tweener SetOptions(this TweenerCore<Color, Color, ColorOptions> t, bool alphaOnly) { if (t != null && t.active) t.plugOptions.alphaOnly = alphaOnly; return t; }
        public static Tweener SetOptions(this TweenerCore<Quaternion, Vector3, QuaternionOptions> t, bool useShortest360Route = true) { if (t != null && t.active) t.plugOptions.rotateMode = useShortest360Route ? RotateMode.Fast : RotateMode.FastBeyond360; return t; }
        public static Tweener SetOptions(this TweenerCore<Rect, Rect, RectOptions> t, bool snapping) { if (t != null && t.active) t.plugOptions.snapping = snapping; return t; }
    }

    public static class TweenExtensions
    {
        public static void Complete(this Tween t) => Complete(t, false);
        public static void Complete(this Tween t, bool withCallbacks) { if (t != null) t.DoComplete(withCallbacks); }
        public static void Goto(this Tween t, float to, bool andPlay = false) { if (t != null) t.DoGotoPublic(to, andPlay); }
        public static void Kill(this Tween t, bool complete = false)
        {
            if (t == null || !t.active || t.isSequenced) return;
            if (complete) { t.DoComplete(true); if (!t.active) return; }
            t.DoKill();
        }
        public static T Pause<T>(this T t) where T : Tween { if (t != null) t.DoPause(); return t; }
        public static T Play<T>(this T t) where T : Tween { if (t != null) t.DoPlay(); return t; }
        public static void Restart(this Tween t, bool includeDelay = true, float changeDelayTo = -1f)
        {
            if (t == null || !t.active || t.isSequenced) return;
            if (changeDelayTo >= 0f) t.delay = changeDelayTo;
            t.DoRewind(includeDelay, false);
            t.isBackwards = false;
            t.isPlaying = true;
            DOTween.Manager.Add(t);
            if (t.playedOnce) t.Fire(t.onPlay);
        }
        public static void Rewind(this Tween t, bool includeDelay = true) { if (t != null && !t.isSequenced) t.DoRewind(includeDelay, true); }
        public static void TogglePause(this Tween t)
        {
            if (t == null || !t.active) return;
            if (t.isPlaying) t.DoPause(); else t.DoPlay();
        }

        public static float Delay(this Tween t) => t != null && t.active ? t.delay : 0f;
        public static float Duration(this Tween t, bool includeLoops = true)
        {
            if (t == null || !t.active) return 0f;
            return includeLoops ? (t.loops < 0 ? float.PositiveInfinity : t.duration * t.loops) : t.duration;
        }
        public static float Elapsed(this Tween t, bool includeLoops = true)
        {
            if (t == null || !t.active) return 0f;
            if (includeLoops) return t.position;
            if (t.duration <= 0f) return 0f;
            if (t.isComplete) return t.duration;
            return t.position - t.completedLoops * t.duration;
        }
        public static float ElapsedPercentage(this Tween t, bool includeLoops = true)
        {
            if (t == null || !t.active) return 0f;
            if (includeLoops)
            {
                if (t.loops < 0) return t.duration <= 0f ? 0f : (t.position % t.duration) / t.duration;
                float full = t.duration * t.loops;
                return full <= 0f ? (t.isComplete ? 1f : 0f) : t.position / full;
            }
            return t.duration <= 0f ? (t.isComplete ? 1f : 0f) : Elapsed(t, false) / t.duration;
        }
        public static bool IsActive(this Tween t) => t != null && t.active;
        public static bool IsComplete(this Tween t) => t != null && t.active && t.isComplete;
        public static bool IsPlaying(this Tween t) => t != null && t.active && t.isPlaying;
        public static int Loops(this Tween t) => t != null && t.active ? t.loops : 0;


    }

    /// <summary>Settings kept to be given to tweens with SetAs.</summary>
    public class TweenParams
    {
        /// <summary>
        /// This class holds only loops, loop type, delay and ease with its overshoot and period,
        /// and ApplyTo leaves any unset one as the tween has it. DOTween's TweenParams also carries
        /// id, target, update type, auto-kill, relative and the callbacks.
        /// </summary>
        int? loops; LoopType loopType = LoopType.Restart;
        float? delay;
        Ease? ease; float? overshoot, period;

        public TweenParams() { }

        public TweenParams SetLoops(int loops, LoopType? loopType = null) { this.loops = loops; if (loopType.HasValue) this.loopType = loopType.Value; return this; }
        public TweenParams SetEase(Ease ease, float? overshootOrAmplitude = null, float? period = null) { this.ease = ease; overshoot = overshootOrAmplitude; this.period = period; return this; }
        public TweenParams SetDelay(float delay) { this.delay = delay; return this; }

        internal void ApplyTo(Tween t)
        {
            if (loops.HasValue) t.SetLoops(loops.Value, loopType);
            if (delay.HasValue) t.SetDelay(delay.Value);
            if (ease.HasValue) { t.SetEase(ease.Value); if (overshoot.HasValue) t.easeOvershootOrAmplitude = overshoot.Value; if (period.HasValue) t.easePeriod = period.Value; }
        }
    }
}
