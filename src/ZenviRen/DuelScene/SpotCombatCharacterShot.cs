/*
 * A melee combat shot that changes only the moment its hit is reported.
 */
using UnityEngine;
using ZenviRen.Presentation;
using ZenviRen.Data;

namespace ZenviRen.DuelScene
{
    public class SpotCombatCharacterShot : MeleeCombatShotBase
    {
        public SpotCombatCharacterShot(CombatPresentationData data, CombatTargetData attacker, CombatTargetData defender)
            : base(data, attacker, defender)
        {
        }

		/// <summary>
		/// The hit is reported at the HitStartTime timing entry instead of the melee base's own
		/// choice.
		/// </summary>
		public override float GetHitTiming()
		{
			return Data.Timing["HitStartTime"];
		}
    }
}
