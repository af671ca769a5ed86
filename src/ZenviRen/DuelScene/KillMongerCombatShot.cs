/*
 * Defines a message with a source slot, combat data and a target position, and a melee shot that
 * adds nothing beyond the melee base's constructor.
 */
using ZenviRen.Data;
using ZenviRen.Presentation;

namespace ZenviRen.DuelScene
{
    public class KillMongerCombatMessage : PresentationMessageBase
    {
        public Slot From;

        public CombatPresentationData Data;
        public UnityEngine.Vector3 TargetPosition;
    }
    
    public class KillMongerCombatShot: MeleeCombatShotBase
    {
        public KillMongerCombatShot(CombatPresentationData data, CombatTargetData attacker, CombatTargetData defender)
            : base(data, attacker, defender)
        {
        }

   
    }
}
