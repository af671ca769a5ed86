/*
 * A range combat shot that replaces the base projectile step with a single leader message aimed at
 * the defender. It reports its hit at HitStartTime.
 */
using UnityEngine;
using ZenviRen.Presentation;

namespace ZenviRen.DuelScene
{
    public class CaptainGalleniaCombatLeaderShot : RangeCombatShotBase
    {
        public CaptainGalleniaCombatLeaderShot(ZenviRen.Data.CombatPresentationData data, CombatTargetData attacker, CombatTargetData defender)
            : base(data, attacker, defender)
        {
        }

        /// <summary>
        /// The pivotName argument is not used. The message is scheduled at startTime and aims at
        /// the defender's centre position, not at a pivot.
        /// </summary>
        protected override void CreateProjectileMessage(float startTime, string pivotName)
        {
	        messages.Add(startTime, new CaptainGalleniaCombatLeaderMessage{From = Attacker.GetSlot(), Data = Data, TargetPosition = Defender.GetCenterPosition()});
        }
        /// <summary>
        /// The hit is reported at HitStartTime, separate from the startTime the projectile message
        /// uses.
        /// </summary>
        public override float GetHitTiming()
		{
			return Data.Timing["HitStartTime"];
		}
    }
}
