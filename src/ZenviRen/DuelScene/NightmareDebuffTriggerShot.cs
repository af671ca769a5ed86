/*
 * Queues a start effect that hit-blinks the target slots and a debuff message for the same
 * targets, both at the current offset. The shot is then extended by the trigger duration.
 */
using ZenviRen.Data;
using ZenviRen.Presentation;
using EvtaRel;
using Melvezo;
using System.Collections.Generic;
using UnityEngine;

namespace ZenviRen.DuelScene
{
	public class NightmareDebuffTriggerShot : TriggerShotBase
	{
		public NightmareDebuffTriggerShot(TriggerPresentationData trigger, Slot from, List<Slot> targets)
		{
			messages.Add(duration, new TriggerStartEffect
			{
				From = from,
				Trigger = trigger,
				HitBlinkList = targets
			});

			messages.Add(duration, new NightmareDebuffTriggerMessage
			{
				From = from,
				Trigger = trigger,
				Targets = targets
			});

			this.duration += trigger.Duration;
		}
	}
}
