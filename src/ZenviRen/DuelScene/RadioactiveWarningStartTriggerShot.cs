/*
 * Queues a start effect with no source slot that hit-blinks the targets, and the opening warning
 * message for them, at the same offset. The shot is then extended by the trigger duration.
 */
using ZenviRen.Data;
using ZenviRen.Presentation;
using EvtaRel;
using Melvezo;
using System.Collections.Generic;
using UnityEngine;

namespace ZenviRen.DuelScene
{
	public class RadioactiveWarningStartTriggerShot : TriggerShotBase
	{
		public RadioactiveWarningStartTriggerShot(TriggerPresentationData trigger, List<Slot> targets)
		{
			messages.Add(duration, new TriggerStartEffect()
			{
				HitBlinkList = targets,
				Trigger = trigger
			});

			messages.Add(duration, new RadioactiveWarningStartTriggerMessage
			{
				Trigger = trigger,
				Targets = targets,
			});

			this.duration += trigger.Duration;
		}
	}
}
