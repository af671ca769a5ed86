/*
 * Queues three messages at the same offset: a slot start effect from the source, a leader start
 * effect that white-blinks the target leaders, and the heal message carrying those leaders. The
 * shot then lasts the trigger's duration.
 */
using ZenviRen.Data;
using ZenviRen.Presentation;
using EvtaRel;
using Melvezo;
using System.Collections.Generic;
using UnityEngine;

namespace ZenviRen.DuelScene
{
	public class EnchantressLeaderHealTriggerShot : TriggerShotBase
	{
		public EnchantressLeaderHealTriggerShot(TriggerPresentationData trigger, Slot from, List<Leader> targets)
		{
			messages.Add(duration, new TriggerStartEffect
			{
				From = from,
				Trigger = trigger
			});
			messages.Add(duration, new TriggerStartLeaderEffect
			{
				Trigger = trigger,
				WhiteBlinkList = targets
			});

			messages.Add(duration, new EnchantressLeaderHealTriggerMessage
			{
				From = from,
				Trigger = trigger,
				LeaderTargets = targets
			});

			this.duration += trigger.Duration;
		}
	}
}
