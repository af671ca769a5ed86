/*
 * Queues a start effect that blinks the targets and a trigger message naming the same targets at
 * the shot's first offset. The shot is then made as long as the trigger's Duration.
 */
using System.Collections.Generic;
using ZenviRen.Data;
using ZenviRen.Presentation;
using ZenviRen.UI;
using EvtaRel.Duel;

namespace ZenviRen.DuelScene
{
    public class ElectroTriggerMessage : TriggerPresentationMessageBase { }
    
    public class ElectroTriggerShot : TriggerShotBase
    {
        public ElectroTriggerShot(TriggerPresentationData trigger, Slot from, List<Slot> targets)
        {
            messages.Add(
                duration,
                new TriggerStartEffect
                {
                    From = from,
                    HitBlinkList = targets,
                    Trigger = trigger,
                }
            );
            
            messages.Add(
                duration,
                new ElectroTriggerMessage
                {
                    From = from,
                    Targets = targets,
                    Trigger = trigger,
                }
            );
            
            // Uses Duration rather than a TriggerTiming entry, so the length does not change with
            // the number of targets.
            duration += trigger.Duration;
        }
    }
}
