/*
 * Queues only the silence message, with its targets and condition ID and no start effect. The shot
 * is then extended by the trigger's duration.
 */
using ZenviRen.Presentation;
using EvtaRel;
using EvtaRel.Duel.Execution;
using Melvezo;
using System.Collections.Generic;

namespace ZenviRen.DuelScene
{
	public class SilenceCharacterTriggerShot : TriggerShotBase
	{
		public SilenceCharacterTriggerShot(ZenviRen.Data.TriggerPresentationData trigger, List<Slot> targets, int conditionID)
		{
			messages.Add(duration, new SilenceCharacterTriggerMessage
			{
				Targets = targets,
				Trigger = trigger,
				ConditionID = conditionID
			});

			this.duration += trigger.Duration;
		}
	}
}
