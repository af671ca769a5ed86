/*
 * Defines a leader-combat message with a source slot and a return start time, and a melee shot
 * that adds nothing beyond its base.
 */
namespace ZenviRen.DuelScene
{
    public class WaspCombatLeaderMessage : CombatLeaderMessageBase
    {
        public Slot From;

        public float ReturnStartTime;
    }

    public class WaspCombatLeaderShot : MeleeCombatShotBase
    {
        public WaspCombatLeaderShot(ZenviRen.Data.CombatPresentationData data, CombatTargetData attacker, CombatTargetData defender)
            : base(data, attacker, defender)
        {
        }

      
    }
}
