/*
 * Tracks a set of objects through weak references while driving a presentation clock that can be
 * scaled and jumped. Each entry records elapsedSeconds at the moment it was added. Update advances
 * the clock by delta times the current scale. JumpTime and SetTimeScale forward jumps and scale
 * changes to every live, incomplete target through the constructor's callbacks. Add gives a new
 * target the current scale and any jump reserved since the last Update. Dead or completed entries
 * are counted as dirty and pruned lazily by RemoveCompleted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using IxmeZa;
using Random = UnityEngine.Random;
using Math = System.Math;
using Debug = UnityEngine.Debug;
using Object = UnityEngine.Object;
using System.Runtime.CompilerServices;

namespace ZenviRen.Presentation
{
    internal class WeakReferenceHolder<T> where T : class
    {
        /// <summary>
        /// Scales closer than 0.001 are treated as equal. For example, 1.0005 counts as 1, so
        /// SetTimeScale ignores it and Add skips setTimeScaleAction.
        /// </summary>
        private static readonly float timeScaleEpsilon = 0.001f;
        private readonly Predicate<T> isCompleteFunc;
        private readonly Action<T, float, float> jumpTimeAction;
        private readonly Action<T, float> setTimeScaleAction;
        /// <summary>
        /// Pruning is triggered once dirtyCount is strictly greater than this value.
        /// </summary>
        private int maxDirtyCount;

        private float elapsedSeconds;
        /// <summary>
        /// Sum of jumps made through JumpTime, which Add replays onto newly added targets. Update
        /// sets it back to zero.
        /// </summary>
        private float reservedJumpTimeSeconds;
        /// <summary>
        /// Entries are kept in insertion order. Each key is the elapsedSeconds value at the time of
        /// Add.
        /// </summary>
        LinkedList<KeyValuePair<float, IxmeZa.WeakReference<T>>> values = new LinkedList<KeyValuePair<float, IxmeZa.WeakReference<T>>>();

        /// <summary>
        /// A dead or completed entry adds to this count on every ForEach or JumpTime pass that
        /// meets it, so one entry can count several times.
        /// </summary>
        private int dirtyCount;
        private float currentTimeScale = 1.0f;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public WeakReferenceHolder(
            int maxDirtyCount_,
            Predicate<T> isCompleteFunc_,
            Action<T, float, float> jumpTimeAction_,
            Action<T, float> setTimeScaleAction_)
        {
            this.maxDirtyCount = maxDirtyCount_;
            this.isCompleteFunc = isCompleteFunc_;
            this.jumpTimeAction = jumpTimeAction_;
            this.setTimeScaleAction = setTimeScaleAction_;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool IsSame(float a, float b)
        {
            return Mathf.Abs(a - b) < timeScaleEpsilon;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Reset()
        {
            values.Clear();
            currentTimeScale = 1.0f;
            elapsedSeconds = 0.0f;
            reservedJumpTimeSeconds = 0.0f;

            dirtyCount = 0;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Update(float gameDeltaSeconds) 
        {
            // For example, a 0.016 s frame at scale 0.5 advances the clock by 0.008 s.
            float dt = gameDeltaSeconds * this.currentTimeScale;
            this.elapsedSeconds += dt;

            this.reservedJumpTimeSeconds = 0;

            // reservedJumpTimeSeconds <= 0은 RemoveCompleted를 벗어나고도 0보다 작아지는 경우를 막기 위한 안전장치
            if (0 == values.Count && !(this.reservedJumpTimeSeconds > 0))
            {
                // With nothing tracked, the clock restarts at zero.
                this.elapsedSeconds = 0;
            }

            this.reservedJumpTimeSeconds = 0;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void RemoveCompleted()
        {
            if (0 == values.Count)
            {
                return;
            }

            // Stays null until the first surviving entry is found. Later survivors do not
            // overwrite it.
            float? reservedJumpTimeSecondsAmount = null;

            for (var node = values.First; node != null;)
            {
                var valuePair = node.Value;

                float time = valuePair.Key;
                IxmeZa.WeakReference<T> weakRef = valuePair.Value;

                // An entry is kept only if its target is still alive and isCompleteFunc says it is
                // not finished.
                if (true == weakRef.IsAlive && false == isCompleteFunc(weakRef.Target))
                {
                    reservedJumpTimeSecondsAmount = reservedJumpTimeSecondsAmount == null ? time : reservedJumpTimeSecondsAmount;
                    node = node.Next;
                }
                else
                {
                    // The next node is taken before the current one is removed, so the walk
                    // continues past the deletion.
                    var deadNode = node;
                    node = node.Next;
                    values.Remove(deadNode);
                }
            }

            // The clock is shifted back by the first survivor's stamp, while stored keys stay as
            // they are. For example, elapsed 50 with the first survivor stamped 12 gives 38. If
            // nothing survives, the clock is unchanged.
            this.elapsedSeconds -= reservedJumpTimeSecondsAmount == null ? 0 : reservedJumpTimeSecondsAmount.Value;
            // The count is cleared even when nothing was removed.
            this.dirtyCount = 0;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void RemoveCompletedIfNecessary()
        {
            // Prunes when too many dirty entries have been seen, or when the oldest entry's stamp
            // is below elapsedSeconds + 30.
            if (this.dirtyCount > maxDirtyCount || (this.values.Count > 0 && this.values.First.Value.Key < this.elapsedSeconds + 30.0f))
            {
                this.RemoveCompleted();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Add(T value)
        {
            // Null values and values already tracked are ignored. The duplicate check is a linear
            // scan that compares references.
            if (null == value || values.Any(kv => kv.Value.Target == value))
            {
                return;
            }

            // Pruning can lower elapsedSeconds, so it runs before the new entry is stamped.
            RemoveCompletedIfNecessary();

            if (false == IsSame(this.currentTimeScale, 1))
            {
                setTimeScaleAction(value, this.currentTimeScale);
            }

            if (this.reservedJumpTimeSeconds > 0)
            {
                // The new target receives the jumps already sent to existing targets since the
                // last Update.
                jumpTimeAction(value, this.reservedJumpTimeSeconds, this.currentTimeScale);
            }

            this.values.AddLast(new KeyValuePair<float, IxmeZa.WeakReference<T>>(this.elapsedSeconds, new IxmeZa.WeakReference<T>(value)));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Remove(T value)
        {
            if (null == value)
            {
                return;
            }

            RemoveCompletedIfNecessary();

            for (var node = values.First; node != null; node = node.Next)
            {
                // Only the first matching entry is removed. Add prevents duplicates, so there is
                // at most one.
                if (node.Value.Value.Target == value)
                {
                    values.Remove(node);

                    return;
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ForEach(Action<T> action)
        {
            for (var node = values.First; node != null; node = node.Next)
            {
                var weakRef = node.Value.Value;
                // Skipped entries stay in the list. They are only counted here for later pruning.
                if (weakRef.IsAlive && false == isCompleteFunc(weakRef.Target))
                {
                    action(weakRef.Target);
                }
                else
                {
                    ++dirtyCount;
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void JumpTime(float jumpSeconds)
        {
            // Zero and negative jumps are ignored.
            if (Mathf.Max(jumpSeconds, 0.0f) <= 0.0f)
            {
                return;
            }

            for (var node = values.First; node != null; node = node.Next)
            {
                var weakRef = node.Value.Value;

                if (weakRef.IsAlive && false == isCompleteFunc(weakRef.Target))
                {
                    this.jumpTimeAction(weakRef.Target, jumpSeconds, this.currentTimeScale);

                    // Checked again after the jump, so a target that the jump finishes counts as
                    // dirty right away.
                    if (this.isCompleteFunc(weakRef.Target))
                    {
                        ++this.dirtyCount;
                    }
                }
                else
                {
                    ++dirtyCount;
                }
            }

            RemoveCompletedIfNecessary();

            // Added after the pass, so only targets added later in the same frame are caught up
            // with this jump.
            reservedJumpTimeSeconds += jumpSeconds;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetTimeScale(float timeScale)
        {
            if (IsSame(this.currentTimeScale, timeScale))
            {
                return;
            }

            this.currentTimeScale = timeScale;

            // Only live, incomplete targets get the new scale. Others raise dirtyCount through
            // ForEach.
            this.ForEach(v => this.setTimeScaleAction(v, this.currentTimeScale));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [Melvezo.Handler]
        private void OnTimeJump(PresentationTimeJumpMessage msg)
        {
            // Forwards the message's jump to JumpTime, so non-positive values are ignored.
            this.JumpTime(msg.JumpSeconds);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [Melvezo.Handler]
        private void OnChangeTimeScale(PresentationChangeTimeScaleMessage msg)
        {
            this.SetTimeScale(msg.TimeScale);
        }
    }
}
