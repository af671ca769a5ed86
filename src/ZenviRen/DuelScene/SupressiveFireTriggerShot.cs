/*
 * Queues a hit-blinking start effect and the fire message at the current offset. It then merges
 * one shot per condition trigger execution, starting at DebuffStartTime, and adds the trigger
 * duration.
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
	public class SupressiveFireTriggerShot : TriggerShotBase
	{
		public SupressiveFireTriggerShot(TriggerPresentationData trigger, List<Slot> targets, List<ConditionTriggerExecution> ctes, EvtaRel.Duel.Duel duel) {
			
			messages.Add(duration,
				new TriggerStartEffect {
					Trigger = trigger,
					HitBlinkList = targets,
				}
			);

			messages.Add(
				duration,
				new SupressiveFireTriggerMessage {
					Trigger = trigger,
					Targets = targets,
				}
			);

			float offset = trigger.TriggerTiming["DebuffStartTime"];
			// offset is passed by ref, so each merge can move the start of the next one.
			foreach (var cte in ctes) {
				MakeShotAndMerge(cte, duel, ref offset);
			}

			this.duration += trigger.Duration;
		}
	}
}
