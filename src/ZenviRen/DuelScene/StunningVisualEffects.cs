/*
 * Holds two shots that each post one message at the shot's start and then last trigger.Duration.
 * The bomb shot passes its showBomb flag and its condition execution through the message
 * unchanged, so the receiver decides what to show. The other shot's message carries only the
 * targets and the trigger.
 */
using ZenviRen.Presentation;
using ZenviRen.Data;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using EvtaRel.Duel.Execution;
using UnityEngine;

namespace ZenviRen.DuelScene {
    public class StunningVisualEffectsTriggerShot : TriggerShotBase {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public StunningVisualEffectsTriggerShot(TriggerPresentationData trigger, List<Slot> targets, TriggerExecution execution, EvtaRel.Duel.Duel duel) {
            {
                this.messages.Add(this.duration, new StunningVisualEffectsTriggerMessage() {Targets = targets, Trigger = trigger});
            }
            this.duration += trigger.Duration;
        }
    }
    public class StunningVisualEffectsSlotBombMessage : TriggerPresentationMessageBase {
        public bool ShowBomb;
        public ConditionTriggerExecution ConditionTriggerExecution;
    }
    public class StunningVisualEffectsSlotBombShot : TriggerShotBase {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public StunningVisualEffectsSlotBombShot(TriggerPresentationData trigger, List<Slot> targets, bool showBomb, ConditionTriggerExecution execution) {
            {
                // The execution is stored by reference, so the receiver sees the same
                // ConditionTriggerExecution object.
                this.messages.Add(this.duration, new StunningVisualEffectsSlotBombMessage() {Targets = targets, Trigger = trigger, ShowBomb = showBomb, ConditionTriggerExecution = execution});
            }
            this.duration += trigger.Duration;
        }
    }
}
