/*
 * Queues a hit-blink start effect and the trigger message at the current duration, then lengthens
 * the shot by one beam delay per target.
 */
using System.Collections.Generic;
using EvtaRel.Duel;
using EvtaRel.Duel.Execution;
using ZenviRen.Data;
using ZenviRen.Presentation;

namespace ZenviRen.DuelScene
{
    public class UltronStyleDistributedProcessingTriggerMessage : TriggerPresentationMessageBase
    {
    }

    public class UltronStyleDistributedProcessingTriggerShot : TriggerShotBase
    {
        public UltronStyleDistributedProcessingTriggerShot(TriggerPresentationData trigger, List<Slot> targets)
        {
            messages.Add(duration, new TriggerStartEffect
            {
                HitBlinkList = targets,
                Trigger = trigger,
            });
            messages.Add(duration, new UltronStyleDistributedProcessingTriggerMessage
            {
                Trigger = trigger,
                Targets = targets,
            });
            // With Duration 2.0, BeamDelay 0.3 and four targets, duration grows by 3.2; with no
            // targets it grows by Duration alone.
            duration += trigger.Duration + targets.Count * trigger.TriggerTiming["BeamDelay"];
        }
    }
}
