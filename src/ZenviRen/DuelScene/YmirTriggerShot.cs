/*
 * Queues a start effect that marks the targets through EffectBlinkList and a message for the same
 * targets, both at one offset. The shot then ends at the DecreseStatusStartTime timing.
 */
using System.Collections.Generic;
using ZenviRen.Data;
using static ZenviRen.Data.DB;
using ZenviRen.Presentation;
using ZenviRen.UI;
using EvtaRel.Duel;

namespace ZenviRen.DuelScene
{
    public class YmirTriggerMessage : TriggerPresentationMessageBase { }
    
    public class YmirTriggerShot : TriggerShotBase
    {
        public YmirTriggerShot(TriggerPresentationData trigger, Slot from, List<Slot> targets)
        {
            var timing = trigger.TriggerTiming;
            
            messages.Add(
                duration,
                new TriggerStartEffect
                {
                    From = from,
                    EffectBlinkList = targets,
                    Trigger = trigger,
                }
            );
            
            messages.Add(
                duration,
                new YmirTriggerMessage
                {
                    From = from,
                    Trigger = trigger,
                    Targets = targets,
                }
            );
            
            // Length equals that timing alone, e.g. 0.9 gives a 0.9s shot, with no padding or
            // per-target term.
            duration += timing["DecreseStatusStartTime"];
        }
    }
}
