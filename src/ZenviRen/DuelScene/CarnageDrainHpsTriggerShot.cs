/*
 * Queues a hit-blink start effect and a drain trigger message, both from the source slot to the
 * targets and both at the current duration, then advances duration by the whole trigger length so
 * later messages follow it.
 */
using System.Collections.Generic;
using EvtaRel.Duel;
using EvtaRel.Duel.Execution;
using ZenviRen.Data;
using ZenviRen.Presentation;

namespace ZenviRen.DuelScene
{
    public class CarnageDrainHpsTriggerMessage : TriggerPresentationMessageBase
    {
    }

    public class CarnageDrainHpsTriggerShot : TriggerShotBase
    {
        public CarnageDrainHpsTriggerShot(TriggerPresentationData trigger, Slot from, List<Slot> targets)
        {
            messages.Add(duration, new TriggerStartEffect
            {
                From = from,
                HitBlinkList = targets,
                Trigger = trigger
            });
            messages.Add(duration, new CarnageDrainHpsTriggerMessage
            {
                From = from,
                Targets = targets,
                Trigger = trigger
            });
            duration += trigger.Duration;
        }
    }
}
