/*
 * Queues a start effect with no source slot that hit-blinks the targets, and the per-turn warning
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
	public class RadioactiveWarningEachTurnTriggerShot : TriggerShotBase
	{
		public RadioactiveWarningEachTurnTriggerShot(TriggerPresentationData trigger, List<Slot> targets)
		{
			messages.Add(duration, new TriggerStartEffect()
			{
				HitBlinkList = targets,
				Trigger = trigger
			});

			messages.Add(duration, new RadioactiveWarningEachTurnTriggerMessage
			{
				Trigger = trigger,
				Targets = targets,
			});

			this.duration += trigger.Duration;
		}
	}
}
