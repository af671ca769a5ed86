// Stands in for DOTween's Tween, Tweener, TweenerCore and Sequence: a small tween engine driven by the stand-in engine's frames.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using DG.Tweening.Core.Easing;

namespace DG.Tweening
{
    public abstract class Tween
    {
        public float timeScale = 1f;
        public bool isBackwards;
        public object id;
        public string stringId;
        public int intId = -999;
        public object target;
        public UpdateType updateType = UpdateType.Normal;
        public bool isIndependentUpdate;
        public TweenCallback onStart, onPlay, onPause, onRewind, onUpdate, onStepComplete, onComplete, onKill;
        public TweenCallback<int> onWaypointChange;
        public bool isRelative;
        public float easeOvershootOrAmplitude = 1.70158f;
        public float easePeriod;
        public EaseFunction customEase;

        public bool active { get; internal set; } = true;
        public float fullPosition { get => position; set => DoGoto(value, true); }

        internal TweenType tweenType;
        internal float duration;
        internal int loops = 1;
        internal LoopType loopType = LoopType.Restart;
        internal float delay;
        internal float elapsedDelay;
        internal bool delayComplete = true;
        internal bool autoKill = DOTween.defaultAutoKill;
        internal Ease easeType = DOTween.defaultEaseType;
        internal bool isPlaying;
        internal bool isComplete;
        internal bool startupDone;
        internal bool playedOnce;
        internal float position;
        internal int completedLoops;
        internal Sequence parent;
        internal bool isSequenced => parent != null;
        internal bool inManager;

        internal float FullDuration => loops < 0 ? float.PositiveInfinity : duration * loops;

        internal abstract bool Startup();
        /// <summary>Shows the tween at 'local' seconds into loop 'loopIndex' (fromLoop/fromLocal: where it was).</summary>
        internal abstract void ApplyTime(int fromLoop, float fromLocal, int toLoop, float toLocal, bool callbacks);

        internal float EasedFraction(float local)
        {
            if (customCurve != null) return customCurve.Evaluate(duration <= 0 ? 1f : Math.Clamp(local / duration, 0f, 1f));
            return EaseManager.Evaluate(easeType, customEase, local, duration, easeOvershootOrAmplitude, easePeriod);
        }
        internal UnityEngine.AnimationCurve customCurve;

        /// <summary>Local time shown for a loop: yoyo loops with an odd index run backwards.</summary>
        internal float Effective(int loopIndex, float local) => loopType == LoopType.Yoyo && (loopIndex & 1) == 1 ? duration - local : local;

        void Where(float pos, out int loopIndex, out float local, out bool complete, out int done)
        {
            float full = FullDuration;
            if (duration <= 0f)
            {
                done = Math.Max(1, loops); complete = true; loopIndex = done - 1; local = 0f;
            }
            else if (pos >= full)
            {
                done = loops; complete = true; loopIndex = loops - 1; local = duration;
            }
            else
            {
                done = (int)(pos / duration); if (loops > 0 && done >= loops) done = loops - 1;
                complete = false; loopIndex = done; local = pos - done * duration;
                if (local < 0f) local = 0f;
            }
        }

        /// <summary>Moves the tween to a position (loops included, delay excluded), applying values and firing callbacks.</summary>
        internal void DoGoto(float to, bool callbacks)
        {
            if (!active) return;
            if (to < 0f) to = 0f;
            float full = FullDuration;
            if (to > full) to = full;
            if (!startupDone)
            {
                startupDone = true;
                string why = null;
                try { if (!Startup()) why = "a tween could not start and was killed"; }
                catch (Exception e) when (DOTween.useSafeMode) { why = "a tween's target failed at start and the tween was killed: " + e.Message; }
                if (why != null) { DOTween.Warn(why); DoKill(); return; }
            }
            bool wasComplete = isComplete;
            int prevDone = completedLoops;
            Where(position, out int fromLoop, out float fromLocal, out _, out _);
            if (!playedOnce && position == 0f && !isComplete && startupDone) { fromLoop = 0; fromLocal = -1f; }
            Where(to, out int toLoop, out float toLocal, out bool complete, out int done);
            position = to;
            completedLoops = done;
            isComplete = complete;
            if (callbacks && !playedOnce && (to > 0f || complete))
            {
                playedOnce = true;
                Fire(onStart);
                if (!active) return;
                Fire(onPlay);
                if (!active) return;
            }
            try
            {
                ApplyTime(fromLoop, fromLocal, toLoop, toLocal, callbacks);
            }
            catch (Exception e) when (DOTween.useSafeMode)
            {
                DOTween.Warn("a tween's target failed and the tween was killed: " + e.Message);
                DoKill();
                return;
            }
            if (!active || !callbacks) return;
            Fire(onUpdate);
            int steps = done - prevDone;
            for (int i = 0; i < steps && active; i++) Fire(onStepComplete);
            if (complete && !wasComplete && active) Fire(onComplete);
        }

        internal void Fire(TweenCallback cb)
        {
            if (cb == null) return;
            try { cb(); }
            catch (Exception e) when (DOTween.useSafeMode)
            {
                // the callback's own fault is the code's: report it as Unity does, then carry on
                DOTween.Error(e);
            }
        }

        /// <summary>One frame of a tween at the top level.</summary>
        internal void Update(float dt)
        {
            if (!active || !isPlaying) return;
            if (!delayComplete)
            {
                elapsedDelay += dt;
                if (elapsedDelay < delay) return;
                dt = elapsedDelay - delay;
                elapsedDelay = delay;
                delayComplete = true;
            }
            if (target is UnityEngine.Object uo && uo == null) { DoKill(); return; }
            float to = isBackwards ? position - dt : position + dt;
            DoGoto(to, true);
            if (!active) return;
            if (isBackwards && position <= 0f)
            {
                isPlaying = false;
                Fire(onRewind);
            }
            else if (isComplete && !isBackwards)
            {
                isPlaying = false;
                if (autoKill) DoKill();
            }
        }

        internal void DoKill()
        {
            if (!active) return;
            active = false;
            isPlaying = false;
            Fire(onKill);
            DOTween.Manager.Remove(this);
            if (this is Sequence s) s.KillChildren();
        }

        internal void DoPlay()
        {
            if (!active || isSequenced || isPlaying) return;
            if (isComplete && !isBackwards) return;
            isPlaying = true;
            DOTween.Manager.Add(this);
            if (playedOnce) Fire(onPlay);
        }

        internal void DoPause()
        {
            if (!active || isSequenced || !isPlaying) return;
            isPlaying = false;
            Fire(onPause);
        }

        internal void DoRewind(bool includeDelay, bool callbacks)
        {
            if (!active) return;
            isPlaying = false;
            if (includeDelay) { elapsedDelay = 0f; delayComplete = delay <= 0f; }
            if (startupDone && (position > 0f || isComplete)) ResetTo0();
            position = 0f; completedLoops = 0; isComplete = false;
            if (callbacks) Fire(onRewind);
        }

        /// <summary>Shows the start values again without callbacks.</summary>
        internal virtual void ResetTo0()
        {
            Where(position, out int fromLoop, out float fromLocal, out _, out _);
            ApplyTime(fromLoop, fromLocal, 0, 0f, false);
        }

        internal void DoComplete(bool callbacks)
        {
            if (!active || loops < 0) return;
            delayComplete = true;
            // the callbacks on the way fire too (nested ones included), as a completion is meant to be seen
            DoGoto(FullDuration, true);
            if (!active) return;
            isPlaying = false;
            if (autoKill && !isSequenced) DoKill();
        }

        internal void DoGotoPublic(float to, bool andPlay)
        {
            if (!active || isSequenced) return;
            delayComplete = true;
            if (!startupDone && to <= 0f) { startupDone = true; if (!Startup()) { DoKill(); return; } }
            if (to < position) { if (startupDone) { ResetTo0(); } position = 0f; completedLoops = 0; isComplete = false; }
            DoGoto(to, true);
            if (!active) return;
            if (isComplete && autoKill) { DoKill(); return; }
            if (andPlay && !isComplete) { isPlaying = true; DOTween.Manager.Add(this); }
            else isPlaying = false;
        }

        // The members below are what the tween keeps for the extension classes.
        internal void CopySettingsFrom(Tween t)
        {
            id = t.id; stringId = t.stringId; intId = t.intId; target = t.target;
            timeScale = t.timeScale; loops = t.loops; loopType = t.loopType; delay = t.delay; delayComplete = delay <= 0f;
            easeType = t.easeType; customEase = t.customEase; customCurve = t.customCurve;
            easeOvershootOrAmplitude = t.easeOvershootOrAmplitude; easePeriod = t.easePeriod;
            autoKill = t.autoKill; isRelative = t.isRelative; updateType = t.updateType; isIndependentUpdate = t.isIndependentUpdate;
            onStart = t.onStart; onPlay = t.onPlay; onPause = t.onPause; onRewind = t.onRewind; onUpdate = t.onUpdate;
            onStepComplete = t.onStepComplete; onComplete = t.onComplete; onKill = t.onKill; onWaypointChange = t.onWaypointChange;
        }
    }

    public abstract class Tweener : Tween
    {
        internal bool hasManualStartValue;

        protected Tweener() { tweenType = TweenType.Tweener; }

        public abstract Tweener ChangeStartValue(object newStartValue, float newDuration = -1f);
        public abstract Tweener ChangeEndValue(object newEndValue, float newDuration = -1f, bool snapStartValue = false);
        public abstract Tweener ChangeEndValue(object newEndValue, bool snapStartValue);
        public abstract Tweener ChangeValues(object newStartValue, object newEndValue, float newDuration = -1f);

    }

    /// <summary>A tweener of values of type T1 kept as T2 (start, end, change) with options TPlugOptions.</summary>
    public class TweenerCore<T1, T2, TPlugOptions> : Tweener where TPlugOptions : struct
    {
        public T2 startValue, endValue, changeValue;
        public TPlugOptions plugOptions;
        public DOGetter<T1> getter;
        public DOSetter<T1> setter;

        // how the values of this tweener are worked out (set by the factory that makes it)
        internal Func<T1, T2> toT2;
        internal Func<T2, T2, T2> add;
        internal Func<T2, T2, T2> sub;
        internal Func<TweenerCore<T1, T2, TPlugOptions>, T2, T2, float, T1> evaluate; // (tween, from, to, fraction) -> value to set
        internal Action<TweenerCore<T1, T2, TPlugOptions>> onStartup;

        internal TweenerCore() { }

        internal override bool Startup()
        {
            if (!hasManualStartValue) startValue = toT2(getter());
            if (isRelative && add != null) endValue = add(startValue, endValue);
            if (sub != null) changeValue = sub(endValue, startValue);
            onStartup?.Invoke(this);
            return true;
        }

        internal override void ApplyTime(int fromLoop, float fromLocal, int toLoop, float toLocal, bool callbacks)
        {
            float f = EasedFraction(Effective(toLoop, toLocal));
            T2 from = startValue, to = endValue;
            if (loopType == LoopType.Incremental && toLoop > 0 && add != null && sub != null)
            {
                for (int i = 0; i < toLoop; i++) { from = add(from, changeValue); to = add(to, changeValue); }
            }
            setter(evaluate(this, from, to, f));
        }

        public override Tweener ChangeStartValue(object newStartValue, float newDuration = -1f)
        {
            // a number given to a colour tween is its alpha (what a fade starts from)
            if (typeof(T2) == typeof(UnityEngine.Color) && newStartValue is IConvertible n && !(newStartValue is string))
            {
                UnityEngine.Color c = startupDone ? (UnityEngine.Color)(object)startValue : (UnityEngine.Color)(object)toT2(getter());
                c.a = Convert.ToSingle(n, System.Globalization.CultureInfo.InvariantCulture);
                return ChangeStartValue((T2)(object)c, newDuration);
            }
            // A value of another type is converted with Convert.ChangeType, so an int can start a
            // float tween, and a number given to a Color tween is taken as its alpha. DOTween
            // instead logs an error for any start value that is not of the tween's own value type
            // and leaves the tween as it was.
            if (!TryCast(newStartValue, out T2 v)) { DOTween.Warn("ChangeStartValue: a " + newStartValue?.GetType().Name + " can't start a tween of " + typeof(T2).Name); return this; }
            return ChangeStartValue(v, newDuration);
        }
        public Tweener ChangeStartValue(T2 newStartValue, float newDuration = -1f)
        {
            if (!startupDone) { startupDone = true; Startup(); }
            startValue = newStartValue; hasManualStartValue = true;
            if (sub != null) changeValue = sub(endValue, startValue);
            if (newDuration > 0f) duration = newDuration;
            return this;
        }
        public override Tweener ChangeEndValue(object newEndValue, bool snapStartValue) => ChangeEndValue(newEndValue, -1f, snapStartValue);
        public override Tweener ChangeEndValue(object newEndValue, float newDuration = -1f, bool snapStartValue = false)
        {
            if (snapStartValue && startupDone) startValue = toT2(getter());
            // A value that Convert.ChangeType cannot turn into T2 throws here. DOTween logs an
            // error for an end value of the wrong type and returns the tween unchanged.
            endValue = Cast(newEndValue);
            if (sub != null && startupDone) changeValue = sub(endValue, startValue);
            if (newDuration > 0f) duration = newDuration;
            return this;
        }
        public override Tweener ChangeValues(object newStartValue, object newEndValue, float newDuration = -1f)
        {
            ChangeStartValue(newStartValue, newDuration);
            endValue = Cast(newEndValue);
            if (sub != null) changeValue = sub(endValue, startValue);
            return this;
        }

        static T2 Cast(object v)
        {
            if (v is T2 t) return t;
            return (T2)Convert.ChangeType(v, typeof(T2), System.Globalization.CultureInfo.InvariantCulture);
        }

        static bool TryCast(object v, out T2 value)
        {
            try { value = Cast(v); return true; }
            catch (Exception e) when (e is InvalidCastException || e is FormatException || e is OverflowException || e is NullReferenceException) { value = default; return false; }
        }
    }

    /// <summary>A tweener whose value is worked out by the maker from the eased fraction (shakes, paths, text, dummies).</summary>
    internal sealed class FuncTweener : Tweener
    {
        internal Action start;
        internal Action<float, float> apply; // (eased fraction, raw fraction)

        internal override bool Startup() { start?.Invoke(); return true; }
        internal override void ApplyTime(int fromLoop, float fromLocal, int toLoop, float toLocal, bool callbacks)
        {
            float eff = Effective(toLoop, toLocal);
            apply?.Invoke(EasedFraction(eff), duration <= 0f ? 1f : eff / duration);
        }
        public override Tweener ChangeStartValue(object newStartValue, float newDuration = -1f) { if (newDuration > 0f) duration = newDuration; return this; }
        public override Tweener ChangeEndValue(object newEndValue, float newDuration = -1f, bool snapStartValue = false) { if (newDuration > 0f) duration = newDuration; return this; }
        public override Tweener ChangeEndValue(object newEndValue, bool snapStartValue) => this;
        public override Tweener ChangeValues(object newStartValue, object newEndValue, float newDuration = -1f) { if (newDuration > 0f) duration = newDuration; return this; }
    }

    public sealed class Sequence : Tween
    {
        sealed class Item
        {
            public Tween tween;
            public TweenCallback callback;
            public float start;
            public int order;
        }

        readonly List<Item> items = new List<Item>();
        bool sorted = true;
        float lastStart;
        float local = -1f; // where the children were last shown inside one loop (-1: nothing shown yet)

        internal Sequence()
        {
            tweenType = TweenType.Sequence;
            easeType = Ease.Linear;
        }

        static float NestedDuration(Tween t) => t.loops < 0 ? t.duration : t.duration * t.loops;

        internal void AddTween(float at, Tween t)
        {
            if (t == null || !t.active || t.isSequenced || t == this) return;
            DOTween.Manager.Remove(t);
            t.isPlaying = false;
            t.parent = this;
            if (t.loops < 0) t.loops = 1;
            at += t.delay;
            t.delay = 0f; t.elapsedDelay = 0f; t.delayComplete = true;
            lastStart = at;
            items.Add(new Item { tween = t, start = at, order = items.Count });
            sorted = false;
            duration = Math.Max(duration, at + NestedDuration(t));
        }

        internal void AddCallback(float at, TweenCallback cb)
        {
            lastStart = at;
            items.Add(new Item { callback = cb, start = at, order = items.Count });
            sorted = false;
            duration = Math.Max(duration, at);
        }

        /// <summary>The nested tweens die with their sequence.</summary>
        internal void KillChildren()
        {
            foreach (var it in items) if (it.tween != null && it.tween.active) it.tween.DoKill();
        }

        internal float LastStart { get => lastStart; set => lastStart = value; }

        internal void Shift(float by)
        {
            foreach (var it in items) it.start += by;
            duration += by;
        }

        internal override bool Startup() => true;

        void Sort()
        {
            if (sorted) return;
            items.Sort((a, b) => a.start != b.start ? a.start.CompareTo(b.start) : a.order.CompareTo(b.order));
            sorted = true;
        }

        internal override void ApplyTime(int fromLoop, float fromLocal, int toLoop, float toLocal, bool callbacks)
        {
            Sort();
            if (fromLoop == toLoop)
            {
                Drive(ToInner(toLoop, toLocal), callbacks);
                return;
            }
            if (toLoop > fromLoop)
            {
                for (int l = fromLoop; l < toLoop; l++)
                {
                    Drive(ToInner(l, duration), callbacks);
                    if (!active) return;
                    if (loopType != LoopType.Yoyo) ResetChildren();
                }
                Drive(ToInner(toLoop, toLocal), callbacks);
            }
            else
            {
                ResetChildren();
                Drive(ToInner(toLoop, toLocal), callbacks);
            }
        }

        float ToInner(int loop, float l)
        {
            float eff = Effective(loop, l);
            if (duration <= 0f) return 0f;
            if (easeType == Ease.Linear && customCurve == null && customEase == null) return eff;
            return EasedFraction(eff) * duration;
        }

        internal override void ResetTo0()
        {
            Sort();
            ResetChildren();
        }

        void ResetChildren()
        {
            for (int i = items.Count - 1; i >= 0; i--)
            {
                var t = items[i].tween;
                if (t == null || !t.active || !t.startupDone) continue;
                if (t.position > 0f || t.isComplete)
                {
                    if (t is Sequence s) s.ResetTo0();
                    else t.ResetTo0();
                    t.position = 0f; t.completedLoops = 0; t.isComplete = false;
                }
            }
            local = -1f;
        }

        /// <summary>Shows the children at 'to' seconds inside one loop of this sequence.</summary>
        void Drive(float to, bool callbacks)
        {
            float from = local;
            local = to;
            if (to >= from)
            {
                for (int i = 0; i < items.Count; i++)
                {
                    if (!active) return;
                    var it = items[i];
                    if (it.callback != null)
                    {
                        if (callbacks && it.start > from && it.start <= to) Fire(it.callback);
                        continue;
                    }
                    var t = it.tween;
                    if (!t.active) continue;
                    float ct = to - it.start;
                    if (ct < 0f) continue;
                    float full = NestedDuration(t);
                    if (ct > full) ct = full;
                    if (t.startupDone && t.position == ct && (t.isComplete || ct < full) && t.playedOnce) continue;
                    t.DoGoto(ct, callbacks);
                }
            }
            else
            {
                for (int i = items.Count - 1; i >= 0; i--)
                {
                    if (!active) return;
                    var it = items[i];
                    var t = it.tween;
                    if (t == null || !t.active || !t.startupDone) continue;
                    float ct = to - it.start;
                    if (ct < 0f) ct = 0f;
                    if (t.position <= ct && !t.isComplete) continue;
                    if (t is Sequence s && ct <= 0f) { s.ResetTo0(); t.position = 0f; t.completedLoops = 0; t.isComplete = false; }
                    else
                    {
                        // going back: show the earlier time again without callbacks
                        t.isComplete = false;
                        t.ApplyTime(0, 0f, Math.Min(t.loops < 0 ? int.MaxValue : t.loops, (int)(t.duration > 0f ? ct / t.duration : 0f)), t.duration > 0f ? ct % t.duration : 0f, false);
                        t.position = ct;
                    }
                }
            }
        }
    }
}
