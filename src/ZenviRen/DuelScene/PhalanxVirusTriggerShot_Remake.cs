/*
 * Builds the virus trigger. The start effect blinks the targets. Each condition execution's shot
 * is then merged from time zero and removed from the trigger execution. After that come the virus
 * message and the trigger duration. The virus message waits for the first condition shot handled,
 * which is the last one in the list.
 */
using System.Collections.Generic;
using ZenviRen.Data;
using static ZenviRen.Data.DB;
using ZenviRen.Presentation;
using EvtaRel.Duel;
using EvtaRel.Duel.Execution;
using DG.Tweening;
using UnityEngine;

namespace ZenviRen.DuelScene
{
    public class PhalanxVirusTriggerShot_Remake : TriggerShotBase
    {
        public PhalanxVirusTriggerShot_Remake(TriggerPresentationData trigger, List<Slot> targets, TriggerExecution execution, Duel duel)
        {
            
            messages.Add(duration,
                new TriggerStartEffect
                {
                    HitBlinkList = targets,
                    Trigger = trigger
                });

	        float mergeDuration = 0;
	        bool isFirst = true;

            // Backward so removals leave the indexes not yet visited in place.
            for (int i = execution.Executions.Count - 1; i >= 0; --i)
            {
                IExecution exec = execution.Executions[i];
                if (exec is ConditionTriggerExecution conditionTriggerExecution)
                {
                    MakeShotAndMerge(conditionTriggerExecution, duel, ref mergeDuration);
                    execution.Executions.RemoveAt(i);
	                if (isFirst)
	                {
		                // If the list's last condition shot ends at 0.8, duration becomes 0.8 and
		                // the virus message starts there; the other condition shots never move it.
		                duration = mergeDuration;
		                isFirst = false;
	                }
					// Reset so the next condition shot is also merged from zero.
					mergeDuration = 0;
                }
            }

            // With no condition executions, duration keeps its earlier value and the message
            // follows the start effect directly.
            messages.Add(duration,
                new PhalanxVirusTriggerMessage_Remake
                {
                    Targets = targets,
                    Trigger = trigger,
                });

            duration += trigger.Duration;
        }
    }
}
