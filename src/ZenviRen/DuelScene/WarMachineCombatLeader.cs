/*
 * A range leader shot that replaces the base projectile step with one message aimed at the
 * defending leader.
 */
using UnityEngine;
using ZenviRen.Presentation;
using ZenviRen.Data;

namespace ZenviRen.DuelScene
{
	public class WarMachineCombatLeader : RangeCombatShotBase
    {
        public WarMachineCombatLeader(CombatPresentationData data, CombatTargetData attacker, CombatTargetData defender) : base(data, attacker, defender)
        {
        }
        protected override void CreateProjectileMessage(float fireTiming, string pivotName)
        {
            // The message is scheduled at fireTiming with the defender's leader as Target. The
            // pivotName argument is unused, and the Leader field is not assigned here.
            messages.Add(fireTiming, new WarMachineCombatMessage { From = Attacker.GetSlot(), Target = Defender.GetLeader(), Data = this.Data });
        }
    }
}
