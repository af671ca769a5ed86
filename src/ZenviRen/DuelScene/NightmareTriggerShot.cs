/*
 * Queues a start effect with no blink list and a message naming the targets, both at the shot's
 * first offset. The shot then ends at ResourceDownStartTime.
 */
using System.Collections.Generic;
using ZenviRen.Data;
using ZenviRen.Presentation;
using ZenviRen.UI;
using EvtaRel.Duel;

namespace ZenviRen.DuelScene
{
    public class NightmareTriggerShot : TriggerShotBase
    {
        public NightmareTriggerShot(TriggerPresentationData trigger, Slot from, List<Slot> targets)
        {
            var timing = trigger.TriggerTiming;
            
            // Targets do not blink here; only the trigger message receives them.
            messages.Add(
                duration,
                new TriggerStartEffect
                {
                    From = from,
                    Trigger = trigger,
                }
            );
            
            messages.Add(
                duration,
                new NightmareTriggerMessage
                {
                    From = from,
                    Trigger = trigger,
                    Targets = targets,
                }
            );
            
            // Length is ResourceDownStartTime alone, with no padding and no dependence on the
            // target count.
            duration += timing["ResourceDownStartTime"];
        }
    }
}
