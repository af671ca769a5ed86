/*
 * Extension helpers for DOTween sequences and tweens. Delays and callbacks are built as dummy
 * float tweens from 0 to 0 and appended to a sequence; their getter and setter delegates are
 * created once and cached in static fields. Other helpers tween an anchored position, an XZ
 * position or a plain float, and a static queue holds sets of tweens between pushes and pops.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using DG.Tweening.Core;

namespace IxmeZa
{
    public static class DOTweenEx
    {
        // original DO getter/setter cache
        static DOGetter<float> intervalGetter, delayCallGetter, delayedGetter;
        static DOSetter<float> intervalSetter, delayCallSetter, delayedSetter;
        /// <summary>
        /// Appends a do-nothing tween lasting delay seconds. A delay of zero or less becomes
        /// 0.00001, so the step still has a duration.
        /// </summary>
        public static Sequence AppendIntervalFix(this Sequence s, float delay)
        {
            if (intervalGetter == null)
                intervalGetter = new DOGetter<float>(delegate { return 0; });

            TweenerCore<float, float, DG.Tweening.Plugins.Options.FloatOptions> tweener = DOTween.To(intervalGetter, intervalSetter ?? (intervalSetter = new DOSetter<float>(delegate { })), 0, (delay > 0) ? delay : 0.00001f );
            s.Append(tweener);
            return s;
        }

        /// <summary>
        /// The callback fires from OnComplete of a 0.00001-second dummy tween, so it runs in
        /// sequence order after the earlier steps.
        /// </summary>
        public static Sequence AppendCallbackFix(this Sequence s, TweenCallback callback)
        {
            if (delayCallGetter == null)
                delayCallGetter = new DOGetter<float>(delegate { return 0; });

            TweenerCore<float, float, DG.Tweening.Plugins.Options.FloatOptions> tweener = DOTween.To(delayCallGetter, delayCallSetter ?? (delayCallSetter = new DOSetter<float>(delegate { })), 0, 0.00001f);
            tweener.OnComplete(callback);
            s.Append(tweener);
            return s;
        }

        public static Sequence AppendDelayedCallback(this Sequence s, float delay, TweenCallback afterDelayCallback)
        {
            if (delayedGetter == null)
                delayedGetter = new DOGetter<float>(delegate { return 0; });

            TweenerCore<float, float, DG.Tweening.Plugins.Options.FloatOptions> tweener = DOTween.To(delayedGetter, delayedSetter ?? (delayedSetter = new DOSetter<float>(delegate { })), 0, (delay > 0) ? delay : 0.00001f);
            // A null callback is allowed and leaves a plain interval.
            if (afterDelayCallback != null) tweener.OnComplete(afterDelayCallback);
            s.Append(tweener);
            return s;
        }

        public static Tweener DOAnchoredMove(this RectTransform target, Vector3 endValue, float duration, bool snapping = false)
        {
            // anchoredPosition is a Vector2, so the getter widens it with z set to 0 and the
            // setter drops z. SetTarget lets the tween be killed through its RectTransform.
            return DOTween.To(delegate () { return target.anchoredPosition; }, delegate (Vector3 x) { target.anchoredPosition = x; }, endValue, duration).SetOptions(snapping).SetTarget(target);
        }

        public static Tweener DOMoveXZ(this Transform target, Vector2 endValue, float duration, bool snapping = false)
        {
            // t runs from 0 to 1 and serves as the lerp factor; endValue.y is the target z.
            float t = 0;
            bool first = true;
            Vector3 originPos = target.position;
            return DG.Tweening.DOTween.To(() => { return t; },
                t_ =>
                {
                    // The start position is re-read on the first update, so the motion begins from
                    // where the object is when the tween starts playing, not where it was when the
                    // tween was built.
                    if (first)
                    {
                        originPos = target.position;
                        first = false;
                    }
                    t = t_;
                    // y is read from the current position on each step, so other changes to the
                    // height are kept.
                    target.position = new Vector3(Mathf.Lerp(originPos.x, endValue.x, t), target.position.y, Mathf.Lerp(originPos.z, endValue.y, t));
                }, 1, duration);
        }

        /// <summary>
        /// Runs callback once delay has passed, on a sequence of its own that no caller keeps.
        /// </summary>
        public static void SequenceLess(float delay, TweenCallback callback)
        {
            DOTween.Sequence().AppendDelayedCallback(delay, callback);
        }

        /// <summary>
        /// Staggers work over slots: the callback of the slot at slotIndex runs after
        /// slotIndex * interval. The sequence targets owner (e.g. the message), so it can be killed
        /// with it, and is returned for more steps.
        /// </summary>
        public static Sequence SequenceEachSlot(object owner, TweenCallback callback, float interval, int slotIndex)
        {
            Sequence s = DOTween.Sequence();
            s.SetTarget(owner);
            s.AppendDelayedCallback(interval * slotIndex, callback);
            return s;
        }

        /// <summary>
        /// 시작값 endValue값을 지정한 duration 값 내에서 도달하도록 업데이트하는 Tweening Task
        /// </summary>
        public static Tweener ToFloat(float startValue, float endValue, float duration, Action<float> onUpdate)
        {
            // The getter returns t, so DOTween starts from startValue. onUpdate is called on every
            // update and must not be null.
            float t = startValue;
            var tweener = DOTween.To(() => { return t; },
                t_ =>
                {
                    t = t_;
                    onUpdate(t);
                }, endValue, (duration > 0) ? duration : 0.00001f);

            return tweener;
        }

        /// <summary>
        /// This is a FIFO queue: PopTweenSet returns the earliest pushed set and throws when the
        /// queue is empty.
        /// </summary>
        static Queue<HashSet<Tween>> tweenSet = new Queue<HashSet<Tween>>();
        public static void PushTweenSet(HashSet<Tween> set) { tweenSet.Enqueue(set); }
        public static HashSet<Tween> PopTweenSet() { return tweenSet.Dequeue(); }

        public static List<Tween> GetAllTweens()
        {
            List<Tween> tweens = new List<Tween>();
            // Paused tweens come first, then playing ones. A null result from either call is
            // skipped.
            List<Tween> rtn = DG.Tweening.DOTween.PausedTweens();
            if (rtn != null) tweens.AddRange(rtn);
            rtn = DG.Tweening.DOTween.PlayingTweens();
            if (rtn != null) tweens.AddRange(rtn);
            return tweens;
        }
    }
}
