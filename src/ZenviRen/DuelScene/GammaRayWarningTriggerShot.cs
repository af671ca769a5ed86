/*
 * Pairs a start effect with a SimpleRandomAttackWithIntervalMessage for the targets; the source
 * slot is optional.
 */
using System.Collections.Generic;
using ZenviRen.Presentation;
using UnityEngine;
using EvtaRel.Duel.Execution;
using ZenviRen.Data;
using EvtaRel;

namespace ZenviRen.DuelScene
{
	public class GammaRayWarningTriggerShot : TriggerShotBase
	{
		public GammaRayWarningTriggerShot(TriggerPresentationData trigger, List<Slot> targets, Slot from = null) :
			base(trigger)
		{
			var timing = trigger.TriggerTiming;
			messages.Add(duration, new TriggerStartEffect
			{
				From = from,
				Trigger = trigger,
			});
			messages.Add(duration, new SimpleRandomAttackWithIntervalMessage
			{
				Targets = targets,
				Trigger = trigger,
				From = from,
			});

			// Hits are spaced by EffectInterval, so three targets with start 0.5, interval 0.2 and
			// duration 1 add 0.5 + 2 × 0.2 + 1 = 1.9.
			duration += timing["EffectStartTime"] + (targets.Count - 1) * timing["EffectInterval"] + timing["EffectDuration"];
		}
	}
}
