/*
 * Queues a start effect that white-blinks every target slot and a buff message for the same slots,
 * both at the current offset. The shot is then lengthened by the trigger duration.
 */
using ZenviRen.Data;
using ZenviRen.Presentation;
using EvtaRel;
using Melvezo;
using System.Collections.Generic;

namespace ZenviRen.DuelScene
{
	public class BuffTargetsTriggerShot : TriggerShotBase
	{
		public BuffTargetsTriggerShot(TriggerPresentationData trigger, Slot from, List<Slot> targets)
		{
			messages.Add(duration,
				new TriggerStartEffect
				{
					From = from,
					Trigger = trigger,
					WhiteBlinkList = targets,
				});

			messages.Add(duration, new BuffTriggerMessage
			{
				From = from,
				Trigger = trigger,
				Targets = targets,
			});

			this.duration += trigger.Duration;
		}
	}
}
