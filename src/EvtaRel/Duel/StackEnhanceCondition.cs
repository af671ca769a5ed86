/*
 * Applies an attack buff whose amount is AttackEnhance times a stack count, with attaching and
 * removing inherited from AttackEnhanceCondition.
 */
using EvtaRel.Duel.Execution;
using Newtonsoft.Json;

namespace EvtaRel.Duel
{
    public class StackEnhanceCondition : AttackEnhanceCondition
    {
        [JsonProperty]
        private readonly int stackCount;

        public StackEnhanceCondition(int sourceCardId, int conditionId, int attackEnhance, int stackCount) : base(
            sourceCardId, conditionId, null, attackEnhance, true)
        {
            this.stackCount = stackCount;
        }
        
        
        public override int GetAttackEnhance()
        {
            // Example: AttackEnhance 2 and stackCount 3 apply 6 on add and take 6 off on remove.
            return AttackEnhance * stackCount;
        }

        public override object Clone()
        {
            return new StackEnhanceCondition(SourceCardId, ConditionId, AttackEnhance, stackCount);
        }
    }
}
