/*
 * Queues three messages at the current duration: a start effect hit-blinking the targets, a groggy
 * effect on the source and the trigger message from source to targets; duration then advances by
 * the trigger's length.
 */
using System.Collections.Generic;
using EvtaRel.Duel;
using EvtaRel.Duel.Execution;
using ZenviRen.Data;
using ZenviRen.Presentation;

namespace ZenviRen.DuelScene
{
    public class LeiKungTriggerMessage : TriggerPresentationMessageBase
    {
    }

    public class LeiKungTriggerShot : TriggerShotBase
    {
        public LeiKungTriggerShot(TriggerPresentationData trigger, Slot from, List<Slot> targets)
        {
            messages.Add(duration, new TriggerStartEffect
            {
                From = from,
                Trigger = trigger,
                HitBlinkList = targets
            });
            // The groggy effect carries only the source and trigger, no targets.
            messages.Add(duration, new TriggerGroggyEffect
            {
                From = from,
                Trigger = trigger,
            });
            messages.Add(duration, new LeiKungTriggerMessage
            {
                From = from,
                Trigger = trigger,
                Targets = targets
            });

            duration += trigger.Duration;
        }
    }
}
