/*
 * Attack-flavoured enhance mark; the threshold logic lives in EnhanceMarkCondition. The JSON
 * constructor lets Newtonsoft rebuild it, and Clone copies all four constructor values.
 */
using Newtonsoft.Json;
namespace EvtaRel.Duel {

    public class AttackEnhanceMarkCondition : EnhanceMarkCondition {
        [JsonConstructor]
        public AttackEnhanceMarkCondition(int sourceCardId, int conditionId, int areaConditionId, bool isIncrease) 
            : base(sourceCardId, conditionId, areaConditionId, isIncrease) { }

        public override object Clone() {
            return new AttackEnhanceMarkCondition(SourceCardId, ConditionId, AreaConditionId, IsIncrease);
        }

    }
}
