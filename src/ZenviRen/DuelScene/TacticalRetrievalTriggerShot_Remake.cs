/*
 * Plays a retrieval that gathers resources toward a center slot and then buffs the targets. A
 * cosmic cube drop is merged in at GetResourceStartTime, the start effect and the retrieval
 * message play at the current offset, and the buff follows BuffStartTime later.
 */
using UnityEngine;
using System.Collections.Generic;
using Melvezo;
using EvtaRel;
using EvtaRel.Duel.Execution;
using ZenviRen.Data;
using ZenviRen.Presentation;
using static EvtaRel.Duel.Execution.SetPlayerResourceCount;
namespace ZenviRen.DuelScene
{
	public class TacticalRetrievalTriggerMessage_Remake : TriggerPresentationMessageBase
	{
		public EvtaRel.Duel.Execution.SetPlayerResourceCount SetPlayerResourceCount;
	}

	public class TacticalRetrievalTriggerShot_Remake : TriggerShotBase
	{
		public TacticalRetrievalTriggerShot_Remake(ZenviRen.Data.TriggerPresentationData trigger, List<Slot> targets, SetPlayerResourceCount setResource, Slot centerSlot, DropCosmicCube dropCosmic, EvtaRel.Duel.Duel duel)
		{
			var trigTiming = trigger.TriggerTiming;
			var offset = trigTiming["GetResourceStartTime"];
			// The merge offset comes straight from the timing table, not from duration.
			MakeShotAndMerge(dropCosmic, duel, ref offset);
			messages.Add(duration, new TriggerStartEffect
			{
				WhiteBlinkList = targets,
				Trigger = trigger
			});
			messages.Add(duration,
				new TacticalRetrievalTriggerMessage_Remake
				{
					From = centerSlot,
					Targets = targets,
					Trigger = trigger,
					SetPlayerResourceCount = setResource
				});

			// The buff starts later than the retrieval; for example, if duration is 0 and
			// BuffStartTime is 0.8, the buff starts at 0.8.
			messages.Add(duration + trigTiming["BuffStartTime"], new BuffTriggerMessage
			{
				Targets = targets,
				Trigger = trigger
			});
			this.duration += trigger.Duration;
		}
	}
}
