/*
 * Builds the flames trigger. The start effect blinks the targets, and every condition execution's
 * shot is merged at the fixed SilenceStartTime. The flames message goes at the current time, and
 * the shot then grows by the trigger duration. Condition executions are removed from the trigger
 * execution as they are handled.
 */
using System.Collections.Generic;
using ZenviRen.Data;
using static ZenviRen.Data.DB;
using ZenviRen.Presentation;
using EvtaRel.Duel;
using EvtaRel.Duel.Execution;
using Melvezo;

namespace ZenviRen.DuelScene
{
	public class FlamesOfTheFaltineTriggerShot_Remake : TriggerShotBase
	{
		public FlamesOfTheFaltineTriggerShot_Remake(TriggerPresentationData trigger, List<Slot> targets,
			TriggerExecution execution, Duel duel)
		{
			var timing = trigger.TriggerTiming;
			float silenceStartTime = timing["SilenceStartTime"];

			messages.Add(duration, new TriggerStartEffect
			{
				Trigger = trigger,
				HitBlinkList = targets
			});

			// Backward loop keeps the remaining indexes valid while entries are removed.
			for (int i = execution.Executions.Count - 1; i >= 0; --i)
			{
				IExecution exec = execution.Executions[i];
				if (exec is ConditionTriggerExecution conditionTriggerExecution)
				{
					var shotFactory = new PresentationShotFactoryBase.QueryShot(conditionTriggerExecution, duel);
					// The condition is removed even when Query finds no shot, so it then gets no
					// presentation at all; Merge's result is discarded, so every found shot starts
					// at SilenceStartTime.
					if (shotFactory.Query())
						Merge(shotFactory.Shot, silenceStartTime);

					execution.Executions.RemoveAt(i);
				}
			}

			messages.Add(duration, new FlamesOfTheFaltineTriggerMessage_Remake
			{
				Targets = targets,
				Trigger = trigger,
			});

			duration += trigger.Duration;
		}
	}
}
