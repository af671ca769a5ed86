/*
 * A skill combat shot whose hit is reported when shooting begins, not at a separate hit time.
 */
using UnityEngine;
using ZenviRen.Presentation;
using ZenviRen.Data;

namespace ZenviRen.DuelScene
{
    public class BaronMordoCombatLeaderShot : SkillCombatShotBase
    {
        public BaronMordoCombatLeaderShot(CombatPresentationData data, CombatTargetData attacker, CombatTargetData defender)
            : base(data, attacker, defender)
        {
        }

		/// <summary>
		/// This reads the ShootStartTime entry of the presentation timing table.
		/// </summary>
		public override float GetHitTiming()
		{
			return Data.Timing["ShootStartTime"];
		}
    }
}
