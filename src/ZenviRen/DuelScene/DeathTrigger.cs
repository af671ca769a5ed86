/*
 * Builds the timelines for two death triggers. The charge variant fires one projectile per target,
 * staggered by EachTargetDelay, and chains each target's executions after its projectile. The
 * remove variant starts every target's disappear shot at offset 0. Both fold per-target sub-shots,
 * built from DeathTriggerTargetInfo, into themselves through Merge.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using ZenviRen.Data;
using ZenviRen.Presentation;
using EvtaRel;
using EvtaRel.Duel.Execution;
using UnityEngine;

namespace ZenviRen.DuelScene {
    public partial class DeathTriggerTargetInfo {
        public Slot Slot;
        /// <summary>
        /// These are the executions tied to this slot; DeathChargeTriggerShot turns them into shots
        /// after the slot's projectile. The list reference is stored as passed.
        /// </summary>
        public List<IExecution> Executions;
        [MethodImpl(MethodImplOptions.NoInlining)]
        public DeathTriggerTargetInfo(Slot slot ,List<IExecution> execs) {
            this.Slot = slot;
            this.Executions = execs;
        }
    }
    public class DeathChargeTriggerShot:TriggerShotBase {
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public DeathChargeTriggerShot(TriggerPresentationData trigger , Slot from , List<Slot> targets , List<DeathTriggerTargetInfo> targetInfoList , EvtaRel.Duel.Duel duel) {
            {
                this.messages.Add(this.duration , new TriggerStartEffect() {From = from, Trigger = trigger , HitBlinkList = targets});
            }
            var ami = 0f;
            foreach (var info in targetInfoList) {
                // The value Merge returns becomes the start offset of the next merge, so this
                // target's executions queue up after its projectile. If EffectStartTime is
                // missing, the projectile shot has zero length and the executions start together
                // with it.
                var shootTimeSpan = this.Merge(new DeathShootProjectileTriggerShot(trigger, from, info), this.duration);
                var cur = shootTimeSpan;
                foreach (var exec in info.Executions) {
                    var c = new PresentationShotFactoryBase.QueryShot(exec, duel);
                    // Only executions whose query succeeds add a shot; the others are skipped
                    // without moving cur.
                    if (c.Query(null)) {
                        cur = this.Merge(c.Shot, cur);
                    }
                }

                ami = Mathf.Max(ami, cur);
                // Staggers the target start times. For example, with EachTargetDelay 0.2, three
                // targets and a start time d, the projectiles start at d, d+0.2 and d+0.4. The key
                // is read with the indexer, without the 0 default that GetOrDefault gives below.
                this.duration += trigger.TriggerTiming["EachTargetDelay"];
            }
            // Extends the shot to the latest absolute end, so it covers the last target's
            // effects.
            this.duration = Mathf.Max(this.duration, ami);
        }
    }

    public class DeathRemoveTriggerShot:TriggerShotBase {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public DeathRemoveTriggerShot(TriggerPresentationData trigger , Slot from , List<Slot> targets , List<DeathTriggerTargetInfo> targetInfoList) {
            {
                this.messages.Add(this.duration , new TriggerStartEffect() {From = from,Trigger = trigger , HitBlinkList = targets});
            }
            var total = 0f;
            foreach (var info in targetInfoList) {
                // Every removal is merged at offset 0 rather than at this.duration, so all targets
                // disappear in parallel. If the merges return 0.5 and 0.8, total ends at 0.8 and
                // the shot grows by 0.8.
                var disappearTimeSpan = this.Merge(new DeathRemoveCharacterTriggerShot(trigger, info), 0f);
                total = Mathf.Max(total, disappearTimeSpan);
            }
            this.duration += total;
        }
    }
    public class DeathShootProjectileTriggerMessage:PresentationMessageBase {
        public Slot From;
        public Slot Target;

        public TriggerPresentationData Trigger;
    }
    public class DeathShootProjectileTriggerShot:TriggerShotBase {
        /// <summary>
        /// One projectile from the source to the target's slot; the shot lasts until the
        /// projectile's effect has started.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public DeathShootProjectileTriggerShot(TriggerPresentationData trigger , Slot from , DeathTriggerTargetInfo info) {
            this.messages.Add(this.duration , new DeathShootProjectileTriggerMessage() {From = from , Target = info.Slot , Trigger = trigger});
            this.duration += Melvezo.DictionaryExtMethod.GetOrDefault(trigger.TriggerTiming, "EffectStartTime", 0f);
        }
    }
    
    
    public class DeathRemoveCharacterTriggerMessage:PresentationMessageBase {
        public Slot Target;

        public TriggerPresentationData Trigger;
    }
    public class DeathRemoveCharacterTriggerShot:TriggerShotBase {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public DeathRemoveCharacterTriggerShot(TriggerPresentationData trigger , DeathTriggerTargetInfo info) {
            this.messages.Add(this.duration , new DeathRemoveCharacterTriggerMessage() {Target = info.Slot , Trigger = trigger});
            // A missing DisappearDelay gives a zero-length removal shot, which adds nothing to
            // DeathRemoveTriggerShot's total.
            this.duration += Melvezo.DictionaryExtMethod.GetOrDefault(trigger.TriggerTiming, "DisappearDelay", 0f);
        }
    }
}
