/*
 * A range leader shot that fires the same message type as Captain Gallenia's leader shot and
 * reports its hit at HitStartTime.
 */
using UnityEngine;
using ZenviRen.Presentation;

namespace ZenviRen.DuelScene
{
    public class NovaCombatLeaderShot : RangeCombatShotBase
    {
        public NovaCombatLeaderShot(ZenviRen.Data.CombatPresentationData data, CombatTargetData attacker, CombatTargetData defender)
            : base(data, attacker, defender)
        {
        }

        /// <summary>
        /// Reuses the Captain Gallenia leader message, so Nova plays through the same handling.
        /// </summary>
        protected override void CreateProjectileMessage(float startTime, string pivotName)
        {
	        // The message is scheduled at startTime and aims at the defender's centre position.
	        // The pivotName argument is unused, so any pivot choice by the base has no effect
	        // here.
	        messages.Add(startTime, new CaptainGalleniaCombatLeaderMessage { From = Attacker.GetSlot(), Data = Data, TargetPosition = Defender.GetCenterPosition() });
        }

        /// <summary>
        /// The hit moment comes straight from the timing table, separate from the startTime passed
        /// to the projectile step.
        /// </summary>
        public override float GetHitTiming()
		{
			return Data.Timing["HitStartTime"];
		}
    }
}
