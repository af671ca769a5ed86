/*
 * Defines a message with a source slot, a target position and combat data, and a melee shot that
 * adds nothing beyond the melee base's constructor.
 */
using ZenviRen.Data;
using ZenviRen.Presentation;
using UnityEngine;

namespace ZenviRen.DuelScene
{
    public class SandManCombatMessage : PresentationMessageBase
    {
        public Slot From;

        public Vector3 TargetPosition;
        public CombatPresentationData Data;        
    }
    
    public class SandManCombatLeaderShot : MeleeCombatShotBase
    {
        public SandManCombatLeaderShot(CombatPresentationData data, CombatTargetData attacker, CombatTargetData defender)
            : base(data, attacker, defender)
        {
        }
  
    }
}
