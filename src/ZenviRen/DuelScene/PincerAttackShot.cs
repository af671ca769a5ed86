/*
 * Plays several per-slot combat results as one staggered attack. Build turns each result into a
 * shot through the CombatShotFactory module and merges it into this shot at a growing delay.
 */
using System.Collections.Generic;
using ZenviRen.Data;
using ZenviRen.Presentation;
using EvtaRel.Duel;
using static Melvezo.GameSystem;
using UnityEngine;

namespace ZenviRen.DuelScene
{
	public class PincerAttackShot : PresentationShotBase
	{
		readonly List<CombatPerSlotCharacterResult> attackResults;
		readonly TriggerPresentationData trigger;

		public PincerAttackShot(List<CombatPerSlotCharacterResult> attackResults, TriggerPresentationData trigger)
		{
			this.attackResults = attackResults;
			this.trigger = trigger;
		}

		public override float Build()
		{
			float endDuration;
			float targetDelay;
			float damageDelay;
			
			targetDelay = trigger.TryGetTriggerTiming("EachTargetDelay", 0);
			endDuration = 0;
			damageDelay = 0;

			var factory = Melvezo.GameSystem.FindModule<CombatShotFactory>();
			
			foreach (var e in attackResults)
			{
				var shotType = factory.CreateShot(e);
				var duration = Merge(shotType, damageDelay);
				// The shot's length is the largest value Merge returns over all results, or 0 when
				// the list is empty.
				endDuration = Mathf.Max(duration, endDuration);
				// Start delays run 0, d, 2d and so on. With EachTargetDelay 0.2, the third result
				// starts at 0.4.
				damageDelay += targetDelay;
			}
			
			return endDuration;

		}
	}
}
