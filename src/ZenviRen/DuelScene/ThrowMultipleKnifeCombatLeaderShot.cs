/*
 * Provides a range shot that swaps the single projectile for a multiple-projectile leader message
 * aimed at the defending leader.
 */
namespace ZenviRen.DuelScene
{
    public class ThrowMultipleKnifeCombatLeaderShot: RangeCombatShotBase
    {
        public ThrowMultipleKnifeCombatLeaderShot(ZenviRen.Data.CombatPresentationData data, CombatTargetData attacker, CombatTargetData defender)
            : base(data, attacker, defender)
        {
        }

        public override float GetHitTiming()
        {
            return OnHitStart;
        }
     
        /// <summary>
        /// Queued at fireTiming with the attacker's slot, the defender's leader and Data; pivotName
        /// is ignored.
        /// </summary>
        protected override void CreateProjectileMessage(float fireTiming, string pivotName)
        {
            messages.Add(fireTiming, new FireMultipleProjectileCombatLeaderMessage
            {
                From = Attacker.GetSlot(),
                Leader = Defender.GetLeader(),
                Data = Data
            });
        }
    }
}
