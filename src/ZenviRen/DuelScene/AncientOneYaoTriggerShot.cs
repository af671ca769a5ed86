/*
 * Schedules a start effect from the source slot and the Ancient One message for source and targets
 * at the same current offset, then lengthens the shot by the trigger's configured Duration.
 */
using System.Collections.Generic;
using ZenviRen.Presentation;
using UnityEngine;
using EvtaRel.Duel.Execution;
using ZenviRen.Data;
using EvtaRel;

namespace ZenviRen.DuelScene
{
	public class AncientOneYaoTriggerShot : TriggerShotBase
	{
		public AncientOneYaoTriggerShot(TriggerPresentationData trigger, Slot from, List<Slot> targets) :
			base(trigger)
		{
			messages.Add(duration, new TriggerStartEffect
			{
				From = from,
				Trigger = trigger,
			});
			messages.Add(duration, new AncientOneTriggerMessage
			{
				From = from,
				Targets = targets,
				Trigger = trigger,
			});
			duration += trigger.Duration;
		}
	}
}
