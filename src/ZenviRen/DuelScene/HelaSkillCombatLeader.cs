/*
 * A skill leader combat that adds an on-hit prefab trigger to the behaviour of
 * DefaultSkillCombatLeader.
 */
using UnityEngine;
using EvtaRel;
using ZenviRen.Presentation;
using ZenviRen.Data;

namespace ZenviRen.DuelScene
{
	public class HelaSkillCombatLeader : DefaultSkillCombatLeader
    {
		public HelaSkillCombatLeader(CombatPresentationData data, CombatTargetData attacker, CombatTargetData defender)
			: base(data, attacker, defender)
        {
            // The OnHit prefab is played on the defender at HitStartTime. This runs after the base
            // constructor, so Defender is already set.
            messages.Add(data.Timing["HitStartTime"], new PlayTriggerPrefabMessage() {Prefab = data.Prefab["OnHit"], Target = this.Defender});
        }
    }
}
