/*
 * Queues a start effect from the source that effect-blinks the targets, and the First Aid message
 * for the targets only, at the current offset.
 */
using ZenviRen.Data;
using ZenviRen.Presentation;
using EvtaRel.Data;
using System.Collections.Generic;
using UnityEngine;

namespace ZenviRen.DuelScene
{
	public class FirstAidTriggerShot : TriggerShotBase
	{
		public FirstAidTriggerShot(List<Slot> targets, TriggerPresentationData trigger, Slot from, TriggerType type) :
			base(trigger)
		{
			messages.Add(duration, new TriggerStartEffect
			{
				From = from,
				EffectBlinkList = targets,
				Trigger = trigger,
			});

			messages.Add(duration, new FirstAidTriggerMessage
			{
				Targets = targets,
				Trigger = trigger,
			});

			// Length is the TotalDuration timing entry.
			duration += trigger.TriggerTiming["TotalDuration"];
		}
	}
}
