/*
 * A skill combat shot whose only addition to SkillCombatShotBase is the timing key for its hit.
 */
using UnityEngine;
using ZenviRen.Presentation;
using ZenviRen.Data;

namespace ZenviRen.DuelScene
{
	public class QuakeCombatLeaderShot : SkillCombatShotBase
    {
		public QuakeCombatLeaderShot(CombatPresentationData data, CombatTargetData attacker, CombatTargetData defender)
			: base(data, attacker, defender)
		{
		}

		/// <summary>
		/// The hit is reported at the HitStartTime entry of the timing table.
		/// </summary>
		public override float GetHitTiming()
		{
			return Data.Timing["HitStartTime"];
		}
    }
}
