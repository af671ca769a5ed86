/*
 * Queues a target-blinking start effect and a trigger message for the same targets at one offset.
 * The shot then ends at the ChangeValueStartTime timing.
 */
using System.Collections.Generic;
using ZenviRen.Data;
using ZenviRen.Presentation;
using ZenviRen.UI;
using EvtaRel.Duel;

namespace ZenviRen.DuelScene
{
    public class PurpleManTriggerMessage : TriggerPresentationMessageBase { }
    
    public class PurpleManTriggerShot : TriggerShotBase
    {
        public PurpleManTriggerShot(TriggerPresentationData trigger, Slot from, List<Slot> targets)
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
                new PurpleManTriggerMessage
                {
                    From = from,
                    Targets = targets,
                    Trigger = trigger,
                }
            );
            
            // Length is ChangeValueStartTime alone, e.g. 0.7 gives a 0.7s shot, with no padding
            // and no dependence on how many targets there are.
            duration += timing["ChangeValueStartTime"];
        }
    }
}
