/*
 * A skill combat shot that keeps the base scheduling and overrides only the moment its hit is
 * reported.
 */
using UnityEngine;
using ZenviRen.Presentation;
using ZenviRen.Data;
namespace ZenviRen.DuelScene
{
    public class SpiderManCombatLeaderShot : SkillCombatShotBase
    {
        public SpiderManCombatLeaderShot(CombatPresentationData data, CombatTargetData attacker, CombatTargetData defender)
            : base(data, attacker, defender)
        {
        }

        /// <summary>
        /// This looks up HitStartTime in the presentation timing table. Other shots use different
        /// keys, so the key must match this attack's data.
        /// </summary>
        public override float GetHitTiming()
        {
            return Data.Timing["HitStartTime"];
        }
    }
}
