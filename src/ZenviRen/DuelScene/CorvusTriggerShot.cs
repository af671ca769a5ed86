/*
 * At the current duration, queues a start effect that hit-blinks the targets together with a
 * trigger message aimed from the source at those targets; duration then grows by trigger.Duration,
 * placing anything added later after this trigger.
 */
using System.Collections.Generic;
using EvtaRel.Duel;
using EvtaRel.Duel.Execution;
using ZenviRen.Data;
using ZenviRen.Presentation;

namespace ZenviRen.DuelScene
{
    public class CorvusTriggerMessage : TriggerPresentationMessageBase
    {
    }

    public class CorvusTriggerShot : TriggerShotBase
    {
        public CorvusTriggerShot(TriggerPresentationData trigger, Slot from, List<Slot> targets)
        {
            messages.Add(duration, new TriggerStartEffect
            {
                From = from,
                Trigger = trigger,
                HitBlinkList = targets
            });
            messages.Add(duration, new CorvusTriggerMessage
            {
                From = from,
                Trigger = trigger,
                Targets = targets
            });
            duration += trigger.Duration;
        }
    }
}
