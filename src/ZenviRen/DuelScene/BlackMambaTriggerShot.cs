/*
 * Queues, at the same duration, a start effect that hit-blinks the targets and a trigger message
 * from the source to them, then advances duration by the trigger's length so anything added
 * afterwards is keyed after this trigger.
 */
using System.Collections.Generic;
using EvtaRel.Duel;
using EvtaRel.Duel.Execution;
using ZenviRen.Data;
using ZenviRen.Presentation;

namespace ZenviRen.DuelScene
{
    public class BlackMambaTriggerMessage : TriggerPresentationMessageBase
    {
    }

    public class BlackMambaTriggerShot : TriggerShotBase
    {
        public BlackMambaTriggerShot(TriggerPresentationData trigger, Slot from, List<Slot> targets)
        {
            messages.Add(duration, new TriggerStartEffect
            {
                From = from,
                Trigger = trigger,
                HitBlinkList = targets
            });
            messages.Add(duration, new BlackMambaTriggerMessage
            {
                From = from,
                Targets = targets,
                Trigger = trigger
            });
            duration += trigger.Duration;
        }
    }
}
