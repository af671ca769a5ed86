/*
 * Queues a start effect from the source that hit-blinks the targets and a debuff message for the
 * same slots, both at the current offset. The shot is then extended by the trigger duration.
 */
using ZenviRen.Data;
using ZenviRen.Presentation;
using EvtaRel;
using Melvezo;
using System.Collections.Generic;
using UnityEngine;

namespace ZenviRen.DuelScene
{
	public class SandManDebuffTriggerShot : TriggerShotBase
	{
		public SandManDebuffTriggerShot(TriggerPresentationData trigger, Slot from, List<Slot> targets)
		{
			messages.Add(duration, new TriggerStartEffect
			{
				From = from,
				Trigger = trigger,
				HitBlinkList = targets
			});

			messages.Add(duration, new SandManDebuffTriggerMessage
			{
				From = from,
				Trigger = trigger,
				Targets = targets
			});

			this.duration += trigger.Duration;
		}
	}
}
