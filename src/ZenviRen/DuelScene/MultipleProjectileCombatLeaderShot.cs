/*
 * A message type for firing several projectiles at a leader, and a range shot that replaces the
 * base projectile step with one such message.
 */
using UnityEngine;
using ZenviRen.Presentation;
using ZenviRen.Data;

namespace ZenviRen.DuelScene
{
    /// <summary>
    /// Only From and Leader are declared here; Data, which the shot assigns, comes from
    /// CombatLeaderMessageBase.
    /// </summary>
    public class FireMultipleProjectileCombatLeaderMessage : CombatLeaderMessageBase
    {
        public Slot From;
        public Leader Leader;

    }
    public class MultipleProjectileCombatLeaderShot : RangeCombatShotBase
    {
        public MultipleProjectileCombatLeaderShot(CombatPresentationData data, CombatTargetData attacker, CombatTargetData defender)
            : base(data, attacker, defender)
        {
        }

        /// <summary>
        /// The whole volley is one message at fireTiming, so a single message stands for all the
        /// projectiles. The pivotName argument is ignored, and Leader is taken from the defender,
        /// not from the attacker.
        /// </summary>
        protected override void CreateProjectileMessage(float fireTiming, string pivotName)
        {
            messages.Add(fireTiming,
                new FireMultipleProjectileCombatLeaderMessage
                {
                  From = Attacker.GetSlot(),
                  Leader = Defender.GetLeader(),
                  Data = Data
                });
        }
    }
}
