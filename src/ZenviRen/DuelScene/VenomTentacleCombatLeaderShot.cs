/*
 * Defines a message naming a defending leader, a source slot, combat data and a target position,
 * and a skill shot that reads its hit time from timing data.
 */
using ZenviRen.Data;
using ZenviRen.Presentation;
using UnityEngine;

namespace ZenviRen.DuelScene
{
    public class VenomTentacleCombatLeaderMessage : PresentationMessageBase
    {
        public Leader Defender;
        public Slot From;

        public CombatPresentationData Data;
        public Vector3 TargetPosition;
    }
    
    public class VenomTentacleCombatLeaderShot : SkillCombatShotBase
    {
        public VenomTentacleCombatLeaderShot(CombatPresentationData data, CombatTargetData attacker, CombatTargetData defender)
            : base(data, attacker, defender)
        {
        }

        /// <summary>
        /// Returns the "HitStartTime" entry from Data.Timing instead of OnHitStart.
        /// </summary>
        public override float GetHitTiming()
        {
            return Data.Timing["HitStartTime"];
        }
    }
}
