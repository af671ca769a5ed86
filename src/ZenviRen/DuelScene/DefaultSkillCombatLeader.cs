/*
 * Skill combat shot that keeps the base behaviour except for its hit time, which it reads from the
 * HitStartTime entry of its presentation data's timing table.
 */
using UnityEngine;
using System.Runtime.CompilerServices;

namespace ZenviRen.DuelScene
{
    //通常リーダースキル演出
    public class DefaultSkillCombatLeader : SkillCombatShotBase
    {
        public DefaultSkillCombatLeader(ZenviRen.Data.CombatPresentationData data, CombatTargetData attacker, CombatTargetData defender)
            : base(data, attacker, defender)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override float GetHitTiming()
        {
            return Data.Timing["HitStartTime"];
        }
    }
}
