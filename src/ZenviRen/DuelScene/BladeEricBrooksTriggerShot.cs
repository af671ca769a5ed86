/*
 * Queues a start effect that blinks the targets and a trigger message for the same targets, both
 * at the current offset. It then extends the shot only as far as the absorb start timing.
 */
using System.Collections.Generic;
using ZenviRen.Data;
using static ZenviRen.Data.DB;
using ZenviRen.Presentation;
using ZenviRen.UI;
using EvtaRel.Duel;

namespace ZenviRen.DuelScene
{
    public class BladeEricBrooksTriggerMessage : TriggerPresentationMessageBase { }
    
    public class BladeEricBrooksTriggerShot : TriggerShotBase
    {
        public BladeEricBrooksTriggerShot(TriggerPresentationData trigger, Slot from, List<Slot> targets)
        {
            var timing = trigger.TriggerTiming;
            
            // Built before the start effect but added after it, so the two share one time offset.
            var bladeMessage = new BladeEricBrooksTriggerMessage
            {
                From = from,
                Trigger = trigger,
                Targets = targets,
            };
            
            messages.Add(
                duration,
                new TriggerStartEffect
                {
                    From = from,
                    Trigger = trigger,
                    HitBlinkList = targets,
                }
            );
            
            messages.Add(duration, bladeMessage);
            
            // The shot ends 0.1s after AbsorbStartTime rather than after trigger.Duration; e.g.
            // 0.8 gives a length of 0.9.
            duration += timing["AbsorbStartTime"] + 0.1f;
        }
    }
}
