/*
 * Queues a start effect from the source that hit-blinks the targets, plus the Destroyer message,
 * both at the current offset.
 */
using EvtaRel.Duel.Execution;
using System.Collections.Generic;
using ZenviRen.Presentation;
using UnityEngine;
using ZenviRen.Data;
using EvtaRel;

namespace ZenviRen.DuelScene
{
	public class DestroyerTriggerShot : TriggerShotBase
	{
		public DestroyerTriggerShot(TriggerPresentationData trigger, Slot from, List<Slot> targets) :
			base(trigger)
		{
			var timing = trigger.TriggerTiming;
			messages.Add(duration, new TriggerStartEffect
			{
				From = from,
				Trigger = trigger,
				HitBlinkList = targets,
			});
			messages.Add(duration, new DestroyerTriggerMessage
			{
				From = from,
				Targets = targets,
				Trigger = trigger,
			});
			// Length comes from the TotalDuration timing entry rather than trigger.Duration.
			duration += timing["TotalDuration"];
		}
	}
}
