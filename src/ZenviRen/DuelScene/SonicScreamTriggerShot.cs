/*
 * Queues a start effect that hit-blinks the targets without a source, and the Sonic Scream message
 * that does carry the source, at the current offset; the shot then grows by trigger.Duration.
 */
using System.Collections.Generic;
using ZenviRen.Presentation;
using UnityEngine;
using EvtaRel.Duel.Execution;
using ZenviRen.Data;
using EvtaRel;

namespace ZenviRen.DuelScene
{
	public class SonicScreamTriggerShot : TriggerShotBase
	{
		public SonicScreamTriggerShot(Slot from, List<Slot> targets, TriggerPresentationData trigger) :
			base(trigger)
		{
			messages.Add(duration, new TriggerStartEffect
			{
				HitBlinkList = targets,
				Trigger = trigger,
			});
			messages.Add(duration, new SonicScreamMessage
			{
				From = from,
				Targets = targets,
				Trigger = trigger,
			});
			duration += trigger.Duration;
		}
	}
}
