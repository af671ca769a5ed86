/*
 * Queues a target-blinking start effect and a trigger message for the same targets at one offset,
 * then sizes the shot from two timing entries.
 */
using System.Collections.Generic;
using ZenviRen.Data;
using static ZenviRen.Data.DB;
using ZenviRen.Presentation;
using ZenviRen.UI;
using EvtaRel.Duel;

namespace ZenviRen.DuelScene
{
    public class DoctorOctopusTriggerMessage : TriggerPresentationMessageBase { }
    
    public class DoctorOctopusTriggerShot : TriggerShotBase
    {
        public DoctorOctopusTriggerShot(TriggerPresentationData trigger, Slot from, List<Slot> targets)
        {
            var timing = trigger.TriggerTiming;
            
            messages.Add(
                duration,
                new TriggerStartEffect
                {
                    From = from,
                    HitBlinkList = targets,
                    Trigger = trigger,
                }
            );
            
            var octopusMessage = new DoctorOctopusTriggerMessage
            {
                From = from,
                Trigger = trigger,
                Targets = targets,
            };
            
            messages.Add(duration, octopusMessage);
            // Length is RobotArmsStartTime plus a single HitDelay plus 0.1s, whatever the target
            // count; e.g. 0.6 + 0.3 + 0.1 = 1.0 for one target or five.
            duration += timing["RobotArmsStartTime"] + timing["HitDelay"] + 0.1f;
        }
    }
}
