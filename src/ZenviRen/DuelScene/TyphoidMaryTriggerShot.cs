/*
 * Queues a target-blinking start effect and a message for the same targets at one offset. The shot
 * then ends where the projectile timing entries end.
 */
using System.Collections.Generic;
using ZenviRen.Data;
using ZenviRen.Presentation;
using ZenviRen.UI;
using EvtaRel.Duel;

namespace ZenviRen.DuelScene
{
    public class TyphoidMaryTriggerMessage : TriggerPresentationMessageBase { }
    
    public class TyphoidMaryTriggerShot : TriggerShotBase
    {
        public TyphoidMaryTriggerShot(TriggerPresentationData trigger, Slot from, List<Slot> targets)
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
                new TyphoidMaryTriggerMessage
                {
                    From = from,
                    Targets = targets,
                    Trigger = trigger,
                }
            );
            
            // Length is ProjectileStartTime + ProjectileDuration, e.g. 0.3 + 0.5 = 0.8, with no
            // per-target term.
            duration += timing["ProjectileStartTime"] + timing["ProjectileDuration"];
        }
    }
}
