/*
 * A skill combat shot whose hit moment includes the projectile's flight time.
 */
using UnityEngine;
using ZenviRen.Presentation;
using ZenviRen.Data;

namespace ZenviRen.DuelScene
{
    public class SkillProjectileCombatLeaderShot : SkillCombatShotBase
    {
        public SkillProjectileCombatLeaderShot(CombatPresentationData data, CombatTargetData attacker, CombatTargetData defender)
            : base(data, attacker, defender)
        {
        }

		/// <summary>
		/// The hit is the fire start plus the current projectile's duration. For example, a
		/// FireStartTime of 0.5 and a Duration of 0.8 give a hit at 1.3.
		/// </summary>
		public override float GetHitTiming()
		{
			return Data.Timing["FireStartTime"] + Data.ProjectileData.CurrentProjectileData.Duration;
		}
    }
}
