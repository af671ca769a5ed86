/*
 * Defines a melee attack trigger shot that keeps the base class's behaviour and replaces only its
 * start and hit hooks. Each hook adds a message to messages keyed by the duration it is given. The
 * start message carries every target, while the hit message carries the one target being hit.
 */
using System.Collections.Generic;
using Melvezo;
using UnityEngine;
using ZenviRen.Data;
using ZenviRen.Presentation;
using Execution = EvtaRel.Duel.Execution;

namespace ZenviRen.DuelScene
{
	public class HulkMeleeAttackTriggerShot : BaseMeleeAttackTriggerShot
	{
		public HulkMeleeAttackTriggerShot(
			TriggerPresentationData trigger,
			Slot from,
			List<Slot> targets,
			Execution.TriggerExecution triggerExecution,
			MeleeAttackType type
		) : base(trigger, from, targets, triggerExecution, type) {
			// The start hook captures the constructor's arguments, so its message always holds the
			// targets given at construction.
			OnStart = (duration) => {
				messages.Add(duration, new HulkMeleeAttackStartTriggerMessage()
				{
					From = from,
					Trigger = trigger,
					Targets = targets,
				});
			};

			OnHit = (target, duration) => {
				messages.Add(duration, new HulkMeleeAttackOnHitTriggerMessage()
				{
					From = from,
					Trigger = trigger,
					Target = target,
				});
			};
		}
	}
}
