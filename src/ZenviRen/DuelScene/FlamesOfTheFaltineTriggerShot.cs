/*
 * Builds the FlamesOfTheFaltine trigger shot: the start effect, which blinks the targets, and the
 * trigger message are queued together, and the shot lasts TotalDuration.
 */
using System.Collections.Generic;
using ZenviRen.Data;
using ZenviRen.Presentation;
using EvtaRel.Duel.Execution;
using EvtaRel;

namespace ZenviRen.DuelScene
{
    public class FlamesOfTheFaltineTriggerShot : TriggerShotBase
    {
        public FlamesOfTheFaltineTriggerShot(
                TriggerPresentationData trigger,
                List<Slot> targets,
                TriggerExecution execution,
                EvtaRel.Duel.Duel duel)
        {
            var time = trigger.TriggerTiming;
            // No From is set here, since the constructor takes no source slot.
            this.messages.Add(duration, new TriggerStartEffect() { Trigger = trigger, HitBlinkList = targets });
            this.messages.Add(duration, new FlamesOfTheFaltineTriggerMessage() { Targets = targets, Trigger = trigger });
            duration += time["TotalDuration"];
        }
    }
}
