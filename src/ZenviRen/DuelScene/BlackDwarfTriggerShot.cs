/*
 * Queues a trigger message from the source to its targets and, at the same duration, a buff
 * message aimed only at the source slot, then advances duration by the trigger's length.
 */
using System.Collections.Generic;
using EvtaRel.Duel;
using EvtaRel.Duel.Execution;
using ZenviRen.Data;
using ZenviRen.Presentation;

namespace ZenviRen.DuelScene
{
    public class BlackDwarfTriggerMessage : TriggerPresentationMessageBase
    {
    }

    public class BlackDwarfTriggerShot : TriggerShotBase
    {
        public BlackDwarfTriggerShot(TriggerPresentationData trigger, Slot from, List<Slot> targets)
        {
            messages.Add(duration, new BlackDwarfTriggerMessage
            {
                From = from,
                Trigger = trigger,
                Targets = targets
            });

            // The buff targets a new one-item list holding from, not the targets list.
            messages.Add(duration, new BuffTriggerMessage
            {
                Trigger = trigger,
                Targets = new List<Slot> { from }
            });
            duration += trigger.Duration;
        }
    }
}
