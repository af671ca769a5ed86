using System.Collections.Generic;
using ZenviRen.Data;
using ZenviRen.Presentation;
using EvtaRel;
using EvtaRel.Duel;
using EvtaRel.Duel.Execution;
using Melvezo;

namespace ZenviRen.DuelScene
{
    /// <summary>
    /// Silence effect with a portal. Every condition shot starts at SilenceStartTime.
    /// </summary>
    public class DormammuSilenceTargetsTriggerShot : TriggerShotBase
    {
        public DormammuSilenceTargetsTriggerShot(TriggerPresentationData trigger, Slot from, List<Slot> targets, TriggerExecution execution, Duel duel)
        {
            messages.Add(duration, new TriggerStartEffect
            {
                From = from,
                Trigger = trigger,
                HitBlinkList = targets,
            });

            var timing = trigger.TriggerTiming;
            for (int i = execution.Executions.Count - 1; i >= 0; --i)
            {
                // Reset on each pass, so all conditions start together instead of chaining.
                float silenceStartTime = timing["SilenceStartTime"];
                IExecution exec = execution.Executions[i];
                if (exec is ConditionTriggerExecution conditionTriggerExecution)
                {
                    MakeShotAndMerge(conditionTriggerExecution, duel, ref silenceStartTime);
                    execution.Executions.RemoveAt(i);
                }                
            }
            // Placed at an absolute time. It receives duration, which is still the value from
            // before the silence message.
            messages.Add(timing["PortalAppearStartTime"], new ShowPortalTriggerMessage
            {
                Targets = targets,
                Trigger = trigger,
                ConditionPresentationDuration = duration,
            });
            
            messages.Add(duration, new DormammuSilenceTargetsTriggerMessage
            {
                From = from, 
                Targets = targets, 
                Trigger = trigger
            });

            // The total length is only the trigger duration, because the merged conditions do not
            // advance the cursor here.
            duration += trigger.Duration;
        }
    }
}
