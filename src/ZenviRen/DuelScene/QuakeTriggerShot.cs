/*
 * Posts a start effect that effect-blinks the targets and a quake message at the shot's start. It
 * then presents each condition execution whose query succeeds at the SilenceStartTime offset. The
 * shot's own length stays trigger.Duration.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using ZenviRen.Data;
using ZenviRen.Presentation;
using EvtaRel;
using EvtaRel.Duel.Execution;
using UnityEngine;

namespace ZenviRen.DuelScene {
    public class QuakeTriggerMessage:TriggerPresentationMessageBase {
        //none
    }
    
    public class QuakeTriggerShot:TriggerShotBase {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public QuakeTriggerShot(TriggerPresentationData trigger, Slot from, List<Slot> targets,List<ConditionTriggerExecution> ctes,EvtaRel.Duel.Duel duel) {

            {
                this.messages.Add(this.duration,new TriggerStartEffect() {From = from , EffectBlinkList = targets , Trigger = trigger});
                this.messages.Add(this.duration , new QuakeTriggerMessage() {From = from , Targets = targets , Trigger = trigger});
            }
            var t = trigger.TriggerTiming["SilenceStartTime"];
            foreach (var cte in ctes) {
                var query = new PresentationShotFactoryBase.QueryShot(cte,duel);
                if (query.Query(null)) {
                    // The return value is discarded, so a condition shot that runs past
                    // trigger.Duration does not extend this one.
                    Merge(query.Shot,t);
                }
            }
            this.duration += trigger.Duration;
        }
    }
}
