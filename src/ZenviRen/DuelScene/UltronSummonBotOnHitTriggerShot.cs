/*
 * Schedules the start effect and waits SummonStartTime. It then merges each pre-merge execution's
 * shot in order and places the on-hit message at the resulting time. The trigger duration is added
 * last.
 */
using System.Collections.Generic;
using ZenviRen.Data;
using ZenviRen.Presentation;
using EvtaRel.Duel;
using EvtaRel.Duel.Execution;

namespace ZenviRen.DuelScene
{
	public class UltronSummonBotOnHitTriggerShot : TriggerShotBase
	{
		public UltronSummonBotOnHitTriggerShot(TriggerPresentationData trigger, Slot from, List<Slot> targets,
			List<IExecution> preMergeExecutions, Duel duel)
		{
			messages.Add(duration, new TriggerStartEffect
			{
				Trigger = trigger,
				From = from
			});

			// SummonStartTime is an offset added to duration, so the merged shots start after it.
			duration += trigger.TriggerTiming["SummonStartTime"];

			foreach (var execution in preMergeExecutions)
			{
				MakeShotAndMerge(execution, duel, ref duration);
			}

			messages.Add(duration, new UltronSummonBotOnHitTriggerMessage
			{
				From = from,
				Targets = targets,
				Trigger = trigger
			});

			duration += trigger.Duration;
		}
	}
}
