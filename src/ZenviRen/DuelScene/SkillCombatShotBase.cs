/*
 * Builds skill attacks around a single hit time from GetHitTiming, which is 0 unless overridden.
 * The leader hit shot is merged at that time and CombatAdvanceComplete is queued at it.
 */
using EvtaRel;
using ZenviRen.Presentation;
using ZenviRen.Data;
using EvtaRel.Duel.Execution;
using UnityEngine;

namespace ZenviRen.DuelScene
{
	public abstract class SkillCombatShotBase : CombatShotBase
	{
		protected SkillCombatShotBase(CombatPresentationData data,
			CombatTargetData attacker, CombatTargetData defender)
			: base(data, attacker, defender)
		{
		}

		public override float Build()
		{
			if (UseStartBlink)
			{
				CreateStartBlinkMessage();
			}

			float hitTime = GetHitTiming();
			Merge(new DefaultLeaderHitCombatShot(Defender, IsFinalAttack), hitTime);

			messages.Add(hitTime, new CombatAdvanceComplete());
			OnHitStart = hitTime;
			// OnReturnEnd is set to the data's whole duration. Both timings are assigned before
			// base.Build() runs.
			OnReturnEnd = Data.Duration;

			return base.Build();
		}

		public override float GetHitTiming()
		{
			return 0;
		}
	}
}
