/*
 * Defines a leader-combat message carrying a source slot, a defending leader and a slot list, and
 * a range shot that queues this message in place of a projectile.
 */
using ZenviRen.Data;
using EvtaRel;

namespace ZenviRen.DuelScene
{
    public class DeathlokCombatLeaderMessage : CombatLeaderMessageBase
    {
        public Slot From;
        public Leader Leader;
        public System.Collections.Generic.List<Slot> Targets;


    }

    public class DeathlokCombatLeaderShot : RangeCombatShotBase
    {
        public DeathlokCombatLeaderShot(CombatPresentationData data, CombatTargetData attacker, CombatTargetData defender) : base(data, attacker, defender)
        {
        }        

        /// <summary>
        /// Sends the message at fireTiming; pivotName is ignored and Targets stays unset.
        /// </summary>
        protected override void CreateProjectileMessage(float fireTiming, string pivotName)
        {
            messages.Add(fireTiming, new DeathlokCombatLeaderMessage
            {
                From = Attacker.GetSlot(),
                Leader = Defender.GetLeader(),
                Data = Data
            });
        }
    }
}
