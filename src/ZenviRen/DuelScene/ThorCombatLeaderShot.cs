/*
 * A skill combat shot whose hit is reported when the hit effect starts.
 */
using UnityEngine;
using ZenviRen.Presentation;
using ZenviRen.Data;

namespace ZenviRen.DuelScene
{
    public class ThorCombatLeaderShot : SkillCombatShotBase
    {
        public ThorCombatLeaderShot(CombatPresentationData data, CombatTargetData attacker, CombatTargetData defender)
            : base(data, attacker, defender)
        {
        }

		/// <summary>
		/// This uses the HitEffectStartTime key rather than HitStartTime, so the timing data must
		/// hold that entry.
		/// </summary>
		public override float GetHitTiming()
		{
			return Data.Timing["HitEffectStartTime"];
		}
    }
}
