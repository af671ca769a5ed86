/*
 * Holds two trigger shots. The gauntlet transform shot posts a start effect and a message with the
 * card names before and after the transform. The Thanos shot waits AfterDamageDelay, posts its
 * effects and advances through the disappear timings. It then presents the trigger's executions,
 * posts each removal as a RemoveCharacterMessage and merges every other execution as a shot, and
 * finally empties the execution list it consumed.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using ZenviRen.Data;
using ZenviRen.Presentation;
using EvtaRel;
using EvtaRel.Duel.Execution;
using UnityEngine;

namespace ZenviRen.DuelScene {
    public class InfinityThanosTransformTriggerMessage:TriggerPresentationMessageBase {
        public string OriginName;
        public string TargetName;
    }
    
    public class InfinityGauntletTransformTriggerShot:TriggerShotBase
    {
        /// <summary>
        /// The gauntlet transform of the card in from (names before and after the transform).
        /// </summary>
        public InfinityGauntletTransformTriggerShot(ZenviRen.Data.TriggerPresentationData trigger, Slot from, EvtaRel.Duel.Duel duel, EvtaRel.Duel.Execution.TransformCharacter transformExecution) : base(trigger)
        {
            messages.Add(duration, new TriggerStartEffect { From = from, Trigger = trigger });
            // Both names are resolved through duel.FindCardDesc while the shot is built:
            // OriginName from TargetCharacterId and TargetName from TransformCardId.
            messages.Add(duration, new InfinityThanosTransformTriggerMessage
            {
                Trigger = trigger, From = from,
                OriginName = duel.FindCardDesc(transformExecution.TargetCharacterId).Name,
                TargetName = duel.FindCardDesc(transformExecution.TransformCardId).Name,
            });
            duration += trigger.Duration;
        }
    }
    
    public class ThanosWithInfinityGauntletTriggerMessage : TriggerPresentationMessageBase {
        
    }

    public class ThanosWithInfinityGauntletTriggerShot : TriggerShotBase {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ThanosWithInfinityGauntletTriggerShot(TriggerPresentationData trigger, Slot from, List<Slot> targets,
            TriggerExecution exec, EvtaRel.Duel.Duel duel) {
            var timing = trigger.TriggerTiming;
            // Nothing is posted at time zero; both messages wait for AfterDamageDelay.
            this.duration += timing["AfterDamageDelay"];
            {
                this.messages.Add(this.duration,new TriggerStartEffect(){From = from , HitBlinkList = targets });
                this.messages.Add(this.duration , new ThanosWithInfinityGauntletTriggerMessage() {Trigger = trigger, Targets = targets});
            }
            {
                this.duration += timing["DisappearStartTime"];
                // The disappear time scales with the target count. For example, start 0.5, each
                // delay 0.1, three targets and duration 0.4 move the time on by 1.2.
                this.duration += timing["DisappearEachDelay"] * targets.Count;
                this.duration += timing["DisappearDuration"];
            }
            foreach (var em in exec.Executions) {
                if (em is RemoveCharacter rc) {
                    {
                        // Posted at the end of the disappear timings, with PlayPresentation set to
                        // false.
                        this.messages.Add(this.duration , new RemoveCharacterMessage() {
                            CardID = rc.CardId,
                            SlotEnum = rc.SlotEnum,
                            PlayPresentation = false,
                        });
                    }
                }
                else {
                    // duration is passed by ref so the call can move it forward for the executions
                    // that follow.
                    this.MakeShotAndMerge(em , duel , ref this.duration);
                }
            }
            exec.Executions.Clear();
        }
    }
}
