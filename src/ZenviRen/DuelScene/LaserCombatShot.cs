/*
 * Defines a laser message with a source slot, combat data, a target position and a laser start
 * time, and a range shot that fires no projectile and reads its hit time from Data.Timing.
 */
using ZenviRen.Data;
using ZenviRen.Presentation;
using EvtaRel;
using UnityEngine;

namespace ZenviRen.DuelScene
{
    public class LaserCombatMessage : PresentationMessageBase
    {
        public Slot From;

        public CombatPresentationData Data;
        public Vector3 TargetPosition;
        public float LaserStartTime;
    }
    
    public class LaserCombatShot: RangeCombatShotBase
    {
        public LaserCombatShot(CombatPresentationData data, CombatTargetData attacker, CombatTargetData defender)
            : base(data, attacker, defender)
        {
        }

        /// <summary>
        /// Left empty, so this shot queues no FireCombatProjectileMessage at all.
        /// </summary>
        protected override void CreateProjectileMessage(float duration, string pivotName)
        {
        }
        
        /// <summary>
        /// Uses the fixed "HitStartTime" entry instead of OnHitStart.
        /// </summary>
        public override float GetHitTiming()
        {
            return Data.Timing["HitStartTime"];
        }
    }
}
