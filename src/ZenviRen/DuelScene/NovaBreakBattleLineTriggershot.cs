/*
 * Builds the battle-line break. The start effect and the break message go at the current time. A
 * character swap message, built from the swap execution and the source trigger, goes at
 * SwapStartTime. The shot lasts the trigger duration.
 */
using System.Collections.Generic;
using ZenviRen.Data;
using ZenviRen.Presentation;
using EvtaRel.Duel;
using EvtaRel.Duel.Execution;

namespace ZenviRen.DuelScene
{
	public class NovaBreakBattleLineTriggershot : TriggerShotBase
	{
		public NovaBreakBattleLineTriggershot(TriggerPresentationData trigger, Slot from, List<Slot> targets, SwapCharacter swapCharacter, TriggerExecution triggerExecution)
		{
			var timing = trigger.TriggerTiming;

			messages.Add(duration,
				new TriggerStartEffect
				{
					Trigger = trigger,
					HitBlinkList = targets,
					From = from
				});

			// SwapStartTime is used as an absolute time, not as an offset from duration, unlike
			// the two messages around it.
			messages.Add(timing["SwapStartTime"],
				new SwapCharacterTriggerMessage
				{
					CardID = swapCharacter.StartCardId,
					EndCardId =  swapCharacter.EndCardId,
					StartSlotEnum = swapCharacter.StartSlotEnum,
					EndSlotEnum = swapCharacter.EndSlotEnum,
					SourceName = triggerExecution.SourceCardName,
					TriggerType = triggerExecution.TriggerType
				});

			messages.Add(duration,
				new NovaBreakBattleLineTriggerMessage
				{
					From = from,
					Targets = targets,
					Trigger = trigger,
				});

			duration += trigger.Duration;
		}
	}
}
