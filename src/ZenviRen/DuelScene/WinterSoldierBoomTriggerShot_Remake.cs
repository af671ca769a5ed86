/*
 * Queues a start effect that hit-blinks the targets, a groggy effect from the source and the boom
 * message, all at the current offset.
 */
using ZenviRen.Presentation;
using EvtaRel;
using Melvezo;
using System.Collections.Generic;

namespace ZenviRen.DuelScene
{
	public class WinterSoldierBoomTriggerShot_Remake : TriggerShotBase
	{
		public WinterSoldierBoomTriggerShot_Remake(ZenviRen.Data.TriggerPresentationData trigger, Slot from, List<Slot> targets)
		{
			var trigTiming = trigger.TriggerTiming;

			messages.Add(this.duration, new TriggerStartEffect
			{
				From = from,
				Trigger = trigger,
				HitBlinkList = targets
			});

			messages.Add(this.duration,
				new TriggerGroggyEffect
				{
					From = from,
					Trigger = trigger,
				});

			messages.Add(this.duration, new WinterSoldierBoomTriggerMessage_Remake
			{
				From = from,
				Targets = targets,
				Trigger = trigger
			});

			// The shot's length grows with the number of targets: a Duration of 1.5, an
			// EachTargetDelay of 0.2 and 3 targets add 2.1, while no targets add only 1.5.
			this.duration += trigger.Duration + trigTiming["EachTargetDelay"] * targets.Count;
		}
	}
}
