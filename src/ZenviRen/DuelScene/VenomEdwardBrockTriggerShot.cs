/*
 * Queues a start effect from the source that hit-blinks the targets and the Venom message for
 * source and targets, both at the current offset, then sizes the shot from the end-effect timing.
 */
using System.Collections.Generic;
using ZenviRen.Presentation;
using UnityEngine;
using EvtaRel.Duel.Execution;
using ZenviRen.Data;
using EvtaRel;

namespace ZenviRen.DuelScene
{
    /// <summary>
    /// 베놈(에드워드 브록) 공통 효과
    /// </summary>
    public class VenomEdwardBrockTriggerShot : TriggerShotBase
    {
        public VenomEdwardBrockTriggerShot(TriggerPresentationData trigger, Slot from, List<Slot> targets, TriggerExecution execution, EvtaRel.Duel.Duel duel, int sourceId) :
            base(trigger)
        {
            var timing = trigger.TriggerTiming;
            messages.Add(duration, new TriggerStartEffect
            {
                From = from,
                HitBlinkList = targets,
                Trigger = trigger,
            });
            messages.Add(duration, new VenomEdwardBrockTriggerMessage
            {
                Trigger = trigger,
                From = from,
                Targets = targets,
            });
            // The shot ends 0.1 after EndEffectStartTime, so an entry of 1.5 grows it by 1.6.
            duration += timing["EndEffectStartTime"] + 0.1f;
        }
    }
}
