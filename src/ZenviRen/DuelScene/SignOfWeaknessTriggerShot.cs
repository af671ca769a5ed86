/*
 * Queues a start effect with no source slot that hit-blinks the targets, plus a SimpleHitMessage
 * for the same targets. The shot then has a fixed 0.1s length.
 */
using System.Collections.Generic;
using ZenviRen.Data;
using ZenviRen.Presentation;
using ZenviRen.UI;
using EvtaRel.Duel;
using EvtaRel.Duel.Execution;

namespace ZenviRen.DuelScene
{
    public class SignOfWeaknessTriggerShot : TriggerShotBase
    {
        public SignOfWeaknessTriggerShot(TriggerPresentationData trigger, List<Slot> targets)
        {
            messages.Add(
                duration,
                new TriggerStartEffect
                {
                    Trigger = trigger,
                    HitBlinkList = targets,
                }
            );
            
            var hitMessage = new SimpleHitMessage
            {
                Targets = targets,
                Trigger = trigger,
            };
            
            messages.Add(duration, hitMessage);
            
            // Fixed length, read from no timing data and independent of the target count.
            duration += 0.1f;
        }
    }
}
