/*
 * Lays out a melee attack trigger as timed messages. A start effect plays first, then one attack
 * per target, back to back, each split into backstep, advance and return phases. Derived classes
 * hook these phases through the protected callbacks, which receive the time of that phase.
 * AdditionalPostDelay can widen the gap before each advance. The constructor only stores its
 * arguments, so the hooks must be set before Build lays anything out.
 */
using System;
using System.Collections.Generic;
using ZenviRen.Data;
using ZenviRen.Presentation;
using EvtaRel.Duel;
using EvtaRel.Duel.Execution;
using Melvezo;
using UnityEngine;

namespace ZenviRen.DuelScene
{
	using static ZenviRen.Data.DB;
	public class BaseMeleeAttackTriggerShot : TriggerShotBase
	{
		private readonly TriggerPresentationData trigger;
		private readonly TriggerExecution triggerExecution;
		private readonly MeleeAttackType type;

		protected readonly Slot from;
		protected readonly List<Slot> targets;

		/// <summary>
		/// Called once, with the time of the start effect, before AttackStartTime is added.
		/// </summary>
		protected Action<float> OnStart = null;
		// 대상별 단계 콜백 (대상 슬롯, 그 시점)
		protected Action<Slot, float> OnBackstep = null;
		protected Action<Slot, float> OnHit = null;
		protected Action<Slot, float> OnReturned = null;
		/// <summary>
		/// Seconds added after each target's backstep and before its advance, once per target.
		/// </summary>
		protected float AdditionalPostDelay = 0;

		public BaseMeleeAttackTriggerShot(TriggerPresentationData trigger, Slot from, List<Slot> targets,
			TriggerExecution triggerExecution, MeleeAttackType type)
		{
			this.trigger = trigger;
			this.from = from;
			this.targets = targets;
			this.triggerExecution = triggerExecution;
			this.type = type;
		}

		public override float Build()
		{
			// Phase lengths come from the source card's presentation data, chosen by the attack
			// type.
			CharacterCommon data = CardDataRepository.GetCardPresentationData(triggerExecution.SourceCardName).Common;
			var attack = data.MeleeData.GetData(type);

			var timing = trigger.TriggerTiming;

			// 전장의 지배자
			messages.Add(duration, new TriggerStartEffect
			{
				From = from,
				Trigger = trigger
			});

			// 전장의 지배자 연출 후 캐릭터 타격
			if (OnStart != null)
				OnStart(duration);

			// AttackStartTime is an offset added to the current time, so the first attack waits
			// this long after the start effect.
			duration += timing["AttackStartTime"];

			// With no targets, the result is just the starting duration plus AttackStartTime.
			for (int i = 0; i < targets.Count; i++)
			{
				var target = targets[i];
				messages.Add(duration, new CharacterMeleeAttackMessage
				{
					CardID = triggerExecution.SourceCardId,
					PresentationData = attack,
					TargetSlotEnum = (int)target.SlotEnum,
				});
				if (OnBackstep != null)
					OnBackstep(target, duration);

				// With backstep 0.2, no extra delay, advance 0.3 and return 0.4, each target adds
				// 0.9: OnHit fires at its start plus 0.5, and the next target's attack message
				// lands at its start plus 0.9.
				duration += attack.Backstep.BackstepDuration;

				duration += AdditionalPostDelay;

				duration += attack.Advance.AdvanceDuration;

				if (OnHit != null)
					OnHit(target, duration);

				duration += attack.Return.ReturnDuration;

				if (OnReturned != null)
					OnReturned(target, duration);
			}
			// 캐릭터 타격 끝

			return duration;
		}
	}

}
