/*
 * Defines a leader-combat message with a source slot and a leader, and a skill shot that takes its
 * hit time from the presentation data's timing table.
 */
namespace ZenviRen.DuelScene
{
    public class BlackBoltCombatLeaderMessage : CombatLeaderMessageBase
    {
        public Slot From;
        public Leader Leader;

        
    }

    public class BlackBoltCombatLeaderShot : SkillCombatShotBase
    {
        public BlackBoltCombatLeaderShot(ZenviRen.Data.CombatPresentationData data, CombatTargetData attacker, CombatTargetData defender)
            : base(data, attacker, defender)
        {
        }

        /// <summary>
        /// Replaces the base OnHitStart with the fixed "HitStartTime" entry from Data.Timing.
        /// </summary>
        public override float GetHitTiming()
        {
            return Data.Timing["HitStartTime"];
        }
    }
}
