/*
 * Builds the silence trigger. The start effect blinks the targets, and every condition execution's
 * shot is merged at the fixed SilenceStartTime. A portal message goes at the fixed
 * PortalAppearStartTime, the silence message at the current time, and the shot then grows by the
 * trigger duration. Condition executions are taken out of the trigger execution as they are
 * merged, so afterward it holds only its other executions.
 */
using System.Collections.Generic;
using ZenviRen.Data;
using ZenviRen.Presentation;
using EvtaRel;
using EvtaRel.Duel;
using EvtaRel.Duel.Execution;
using Melvezo;

namespace ZenviRen.DuelScene
{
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
            float conditionDuration = 0f;
            // Walks backward so RemoveAt does not shift indexes still to be visited.
            for (int i = execution.Executions.Count - 1; i >= 0; --i)
            {
                // Reset on every pass, so each condition shot starts at SilenceStartTime instead
                // of after the previous one.
                float silenceStartTime = timing["SilenceStartTime"];
                IExecution exec = execution.Executions[i];
                if (exec is ConditionTriggerExecution conditionTriggerExecution)
                {
                    MakeShotAndMerge(conditionTriggerExecution, duel, ref silenceStartTime);
                    // If SilenceStartTime is 1 and the merged shots end at 1.4 and 1.9,
                    // conditionDuration ends at 0.9: the longest length, not the sum.
                    conditionDuration = System.Math.Max(conditionDuration, silenceStartTime - timing["SilenceStartTime"]);
                    execution.Executions.RemoveAt(i);
                }                
            }
            // Placed at an absolute time. It receives the length of the longest merged condition
            // shot.
            messages.Add(timing["PortalAppearStartTime"], new ShowPortalTriggerMessage
            {
                Targets = targets,
                Trigger = trigger,
                ConditionPresentationDuration = conditionDuration,
            });
            
            messages.Add(duration, new DormammuSilenceTargetsTriggerMessage
            {
                From = from, 
                Targets = targets, 
                Trigger = trigger
            });

            // Only trigger.Duration advances duration here; the condition shots were timed with
            // their own variable.
            duration += trigger.Duration;
        }
    }
}
