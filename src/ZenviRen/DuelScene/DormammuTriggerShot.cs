/*
 * Queues a start effect from the source slot only, with no blink list, and the Dormammu message
 * carrying source and targets, both at the current offset; the shot then extends by
 * trigger.Duration.
 */
using System.Collections.Generic;
using ZenviRen.Presentation;
using UnityEngine;
using EvtaRel.Duel.Execution;
using ZenviRen.Data;
using EvtaRel;

namespace ZenviRen.DuelScene
{
	public class DormammuTriggerShot : TriggerShotBase
	{
		public DormammuTriggerShot(TriggerPresentationData trigger, Slot from, List<Slot> targets) :
			base(trigger)
		{
			var timing = trigger.TriggerTiming;
			messages.Add(duration, new TriggerStartEffect
			{
				From = from,
				Trigger = trigger,
			});
			messages.Add(duration, new DormammuTriggerMessage
			{
				Trigger = trigger,
				From = from,
				Targets = targets,
			});
			duration += trigger.Duration;
		}
	}
}
