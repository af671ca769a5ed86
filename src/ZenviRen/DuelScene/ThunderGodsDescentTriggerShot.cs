/*
 * Plays the descent message on one target for the trigger's length, then merges a shot for each
 * execution step after it in list order and empties the execution list.
 */
using ZenviRen.Presentation;
using ZenviRen.Data;
using EvtaRel;
using EvtaRel.Duel;
using EvtaRel.Duel.Execution;

namespace ZenviRen.DuelScene
{
    public class ThunderGodsDescentTriggerMessage : TriggerPresentationMessageBase
    {
    }

    public class ThunderGodsDescentTriggerShot : TriggerShotBase
    {
        /// <summary>
        /// The descent on the target, then what it changed.
        /// </summary>
        public ThunderGodsDescentTriggerShot(ZenviRen.Data.TriggerPresentationData trigger, Slot target, EvtaRel.Duel.Execution.TriggerExecution execution, EvtaRel.Duel.Duel duel) : base(trigger)
        {
            messages.Add(duration, new ThunderGodsDescentTriggerMessage { Trigger = trigger, Target = target });
            duration += trigger.Duration;
            // MakeShotAndMerge gets duration by ref, so wherever it leaves duration becomes the
            // key for the next step.
            foreach (var e in execution.Executions)
                MakeShotAndMerge(e, duel, ref duration);
            execution.Executions.Clear();
        }
    }
}
