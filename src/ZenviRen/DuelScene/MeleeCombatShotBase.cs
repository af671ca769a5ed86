/*
 * Times a melee attack from the data's MeleeAttackData. The constructor lays out the advance, hit
 * and return-end times relative to the attack start, and AttackStartTime shifts them all. Build
 * then queues the attack and hit messages while summing the same phases into the shot's duration.
 */
using Melvezo;
using UnityEngine;
using ZenviRen.Presentation;
using EvtaRel;
using EvtaRel.Duel.Execution;
using ZenviRen.Protocol;
using ZenviRen.Data;

namespace ZenviRen.DuelScene
{
	public class MeleeCombatShotBase : CombatShotBase
	{
		private float attackStartTime;

		/// <summary>
		/// Each assignment adds the value onto OnHitStart, OnReturnEnd and OnAdvanceStart rather
		/// than resetting them. So assigning twice shifts them by both values.
		/// </summary>
		protected float AttackStartTime
		{
			get => attackStartTime;
			set
			{
				attackStartTime = value;

				OnHitStart += attackStartTime;
				OnReturnEnd += attackStartTime;

				OnAdvanceStart += attackStartTime;
			}
		}

		protected ZenviRen.Data.MeleeAttack Melee;

		private float onAdvanceStart;

		protected float OnAdvanceStart
		{
			get => onAdvanceStart;
			private set => onAdvanceStart = value;
		}

		/// <summary>
		/// Timings from the melee data: the advance follows the backstep, the hit lands when the
		/// advance ends and the return (movement plus wait) follows it.
		/// </summary>
		public MeleeCombatShotBase(CombatPresentationData data, CombatTargetData attacker, CombatTargetData defender)
			: base(data, attacker, defender)
		{
			Melee = data.MeleeAttackData;
			OnAdvanceStart = Melee.Backstep.BackstepDuration;
			OnHitStart = OnAdvanceStart + Melee.Advance.AdvanceDuration;
			OnReturnEnd = OnHitStart + Melee.Return.ReturnDuration + Melee.Return.ReturnWaitDuration;
		}
		
		public override float Build()
		{
			if (UseStartBlink)
			{
				CreateStartBlinkMessage();
			}

			// Suppose duration starts at 0, with backstep 0.2, advance 0.3, return 0.4, wait 0.1
			// and AttackStartTime 0.5. Build then returns 1.5, which matches the shifted
			// OnReturnEnd.
			duration += AttackStartTime;
			CreateMeleeAttackMessage(duration);

			duration += Melee.Backstep.BackstepDuration;
			duration += Melee.Advance.AdvanceDuration;
			CreateHitMessage(GetHitTiming());
			var returnData = Melee.Return;
			var returnTime = returnData.ReturnDuration + returnData.ReturnWaitDuration;
			duration += returnTime;
			return duration;
		}
	}
}
