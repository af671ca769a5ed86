/*
 * Defines a leader-combat message with a source slot, a leader, a target position and a
 * destination slot, and a skill shot that reads its hit time from timing data.
 */
namespace ZenviRen.DuelScene
{
    public class ShockerCombatLeaderMessage : CombatLeaderMessageBase
    {
        public Slot From;
        public Leader Leader;
        public UnityEngine.Vector3 TargetPosition;
        public Slot To;

        
    }
    
    public class ShockerCombatLeaderShot : SkillCombatShotBase
    {
        public ShockerCombatLeaderShot(ZenviRen.Data.CombatPresentationData data, CombatTargetData attacker, CombatTargetData defender)
            : base(data, attacker, defender)
        {
        }

        /// <summary>
        /// Replaces OnHitStart with the "HitStartTime" entry from Data.Timing.
        /// </summary>
        public override float GetHitTiming()
        {
            return Data.Timing["HitStartTime"];
        }
    }
}
