/*
 * Queues a target-blinking start effect and a trigger message for the same targets at the shot's
 * first offset. The shot then lasts the trigger's Duration, independent of target count.
 */
using System.Collections.Generic;
using ZenviRen.Data;
using ZenviRen.Presentation;
using ZenviRen.UI;
using EvtaRel.Duel;

namespace ZenviRen.DuelScene
{
    public class SandmanTriggerMessage : TriggerPresentationMessageBase { }
    
    public class SandmanTriggerShot : TriggerShotBase
    {
        public SandmanTriggerShot(TriggerPresentationData trigger, Slot from, List<Slot> targets)
        {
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
                new SandmanTriggerMessage
                {
                    From = from,
                    Targets = targets,
                    Trigger = trigger,
                }
            );

            // E.g. Duration 1.2 gives a 1.2s shot whether the list holds one target or none.
            duration += trigger.Duration;
        }
    }
}
