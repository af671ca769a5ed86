/*
 * Builds a shot that plays a trigger's start effect together with a message that gathers resources
 * from target slots. The gather message also carries the SetPlayerResourceCount execution, so
 * whatever handles it has the resource change as well as the slots.
 */
using UnityEngine;
using System.Collections.Generic;
using ZenviRen.Data;
using ZenviRen.Presentation;
using EvtaRel;
using Melvezo;
using DG.Tweening;
using static EvtaRel.Duel.Execution.SetPlayerResourceCount;


namespace ZenviRen.DuelScene
{
	public class GatherResourceFromTargetSlots : TriggerPresentationMessageBase
	{
		public EvtaRel.Duel.Execution.SetPlayerResourceCount SetPlayerResourceCount;
	}

	public class BlackCatGatherResourceTriggerShot : TriggerShotBase
	{
		public BlackCatGatherResourceTriggerShot(TriggerPresentationData trigger, Slot from, List<Slot> targets, EvtaRel.Duel.Execution.SetPlayerResourceCount setResource)
		{
			messages.Add(this.duration, new TriggerStartEffect
			{
				From = from,
				Trigger = trigger,
			});

			// This message is queued at the same offset as the start effect, so both begin
			// together.
			messages.Add(this.duration, new GatherResourceFromTargetSlots
			{
				From = from,
				Trigger = trigger,
				Targets = targets,
				SetPlayerResourceCount = setResource
			});

			// The shot's length is extended by the trigger's full playback time.
			this.duration += trigger.Duration;
		}
	}
}
