/*
 * Builds the Odin trigger shot: the start effect and the Odin message are queued together. After
 * SlotRepairStartTime, each sub execution of the trigger is merged into this timeline, and
 * AfterRepairDelay closes it.
 */
using System.Collections.Generic;
using ZenviRen.Data;
using ZenviRen.Presentation;
using EvtaRel;
using EvtaRel.Duel;
using EvtaRel.Duel.Execution;

namespace ZenviRen.DuelScene
{
    public class OdinTriggerShot : UnrolledShotBase
    {
        public OdinTriggerShot(
            TriggerPresentationData trigger,
            Slot from,
            List<Slot> targets,
            TriggerExecution execution,
            EvtaRel.Duel.Duel duel)
        {
            var timings = trigger.TriggerTiming;
            this.messages.Add(this.duration, new TriggerStartEffect() { From = from, Trigger = trigger });
            this.messages.Add(this.duration, new OdinTriggerMessage() { From = from, Trigger = trigger, Targets = targets});
          
            duration += timings["SlotRepairStartTime"];
            foreach (var slotExecution in execution.Executions)
            {
                // duration is passed by ref, so any time a merge adds delays the next one.
                MakeShotAndMerge(slotExecution, duel, ref duration);
            }

            duration += timings["AfterRepairDelay"];
        }
    }
}
