/*
 * Presents this trigger once per target slot. Each pass posts a start effect blinking the whole
 * target list and a message for that one slot, then waits RemoveStartTime. It then presents the
 * trigger's executions: removals are posted as RemoveCharacterMessage with PlayPresentation false,
 * and every other execution is merged as a shot.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using ZenviRen.Data;
using ZenviRen.Presentation;
using EvtaRel;
using EvtaRel.Duel.Execution;
using UnityEngine;
using Object = UnityEngine.Object;

namespace ZenviRen.DuelScene {
    public class YourFriendlyNeighborTriggerMessage : PresentationMessageBase {
        public Slot From;
        public Slot Target;

        public TriggerPresentationData Trigger;
    }
    
    public class YourFriendlyNeighborTriggerShot : TriggerShotBase {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public YourFriendlyNeighborTriggerShot(TriggerPresentationData trigger, List<Slot> targets,
            TriggerExecution exec , EvtaRel.Duel.Duel duel) {
            foreach (var slot in targets) {
                {
                    this.messages.Add(this.duration,
                        new TriggerStartEffect() {Trigger = trigger, EffectBlinkList = targets});
                    this.messages.Add(this.duration,
                        new YourFriendlyNeighborTriggerMessage() {Trigger = trigger, Target = slot});
                }
                // Added on every pass, so passes are spaced by RemoveStartTime plus whatever the
                // executions add.
                this.duration += trigger.TriggerTiming["RemoveStartTime"];
                foreach (var em in exec.Executions) {
                    if (em is RemoveCharacter rc) {
                        {
                            this.messages.Add(this.duration, new RemoveCharacterMessage() {
                                CardID = rc.CardId,
                                SlotEnum = rc.SlotEnum,
                                PlayPresentation = false,
                            });
                        }
                    }
                    else {
                        this.MakeShotAndMerge(em, duel, ref this.duration);
                    }
                }
                // This runs inside the loop, so only the first pass finds any executions; later
                // passes post their two messages and add RemoveStartTime only.
                exec.Executions.Clear();
            }
        }
    }
}
