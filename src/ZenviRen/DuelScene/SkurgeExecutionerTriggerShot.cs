/*
 * Queues a target-blinking start effect and a message for the same targets at one offset. The shot
 * is then sized so that each target adds one hit delay.
 */
using System.Collections.Generic;
using ZenviRen.Data;
using ZenviRen.Presentation;
using ZenviRen.UI;
using EvtaRel.Duel;

namespace ZenviRen.DuelScene
{
    public class SkurgeExecutionerTriggerMessage : TriggerPresentationMessageBase { }
    
    public class SkurgeExecutionerTriggerShot : TriggerShotBase
    {
        public SkurgeExecutionerTriggerShot(TriggerPresentationData trigger, Slot from, List<Slot> targets)
        {
            var timing = trigger.TriggerTiming;
            
            messages.Add(
                duration,
                new TriggerStartEffect
                {
                    From = from,
                    Trigger = trigger,
                    HitBlinkList = targets,
                }
            );
            
            messages.Add(
                duration,
                new SkurgeExecutionerTriggerMessage
                {
                    From = from,
                    Trigger = trigger,
                    Targets = targets,
                }
            );
            
            // Length grows per target: HitStartTime + HitDelay * count, e.g. 0.3 + 0.1 * 4 = 0.7;
            // an empty list leaves just HitStartTime.
            duration += timing["HitStartTime"] + timing["HitDelay"] * targets.Count;
        }
    }
}
