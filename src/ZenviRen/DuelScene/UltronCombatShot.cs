/*
 * Defines a message with a source slot, combat data and a target position, and a skill shot whose
 * hit time comes from the presentation data's timing table.
 */
using ZenviRen.Data;
using ZenviRen.Presentation;
using DG.Tweening;
using UnityEngine;

namespace ZenviRen.DuelScene
{
    public class UltronCombatMessage : PresentationMessageBase
    {
        public Slot From;

        public CombatPresentationData Data;
        public Vector3 TargetPosition;
    }
    
    public class UltronCombatShot : SkillCombatShotBase
    {
        public UltronCombatShot(CombatPresentationData data, CombatTargetData attacker, CombatTargetData defender)
            : base(data, attacker, defender)
        {
        }

        /// <summary>
        /// Replaces OnHitStart with Data.Timing's "HitStartTime" entry.
        /// </summary>
        public override float GetHitTiming()
        {
            return Data.Timing["HitStartTime"];
        }
    }
}
