/*
 * A slash combat shot that also plays a start prefab on the attacker.
 */
using UnityEngine;
using ZenviRen.Presentation;
using ZenviRen.Data;

namespace ZenviRen.DuelScene
{
    public class SurturCombatShot : SlashCombatShot
    {
        public SurturCombatShot(CombatPresentationData data, CombatTargetData attacker, CombatTargetData defender) : base(data, attacker, defender)
        {
            // The Start prefab plays on the attacker at EffectStartTime, added after
            // SlashCombatShot's construction has finished.
            messages.Add(data.Timing["EffectStartTime"], new PlayTriggerPrefabMessage{Target = Attacker, Prefab = data.Prefab["Start"]});
        }
    }
}
