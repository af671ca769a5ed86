/*
 * Plays Baron Zemo's slot-breaking trigger by queuing three messages together. They are the
 * generic start effect, a groggy effect on the source slot, and the break message with the target
 * slots. The shot then grows by trigger.Duration.
 */
using ZenviRen.Data;
using ZenviRen.DuelScene;
using ZenviRen.Presentation;
using EvtaRel;
using EvtaRel.Duel;
using EvtaRel.Duel.Execution;
using Melvezo;
using System.Collections.Generic;
using Slot = ZenviRen.DuelScene.Slot;

namespace ZenviRen.Presentation
{
    public class BaronZemoBreakSlotTriggerShot : TriggerShotBase
    {
        public BaronZemoBreakSlotTriggerShot(TriggerPresentationData trigger, Slot from, List<Slot> targets)
        {
            messages.Add(duration, new TriggerStartEffect()
            {
                From = from,
                Trigger = trigger,
            });

            messages.Add(duration, new TriggerGroggyEffect()
            {
                From = from,
                Trigger = trigger
            });

            messages.Add(duration, new BaronZemoBreakSlotTriggerMessage()
            {
                From = from,
                Trigger = trigger,
                Targets = targets,
            });

            // For example, starting at 0 with trigger.Duration 1.2, all three messages fire at 0
            // and the shot ends at 1.2.
            duration += trigger.Duration;
        }
    }
}
