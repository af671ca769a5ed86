/*
 * HP-flavoured enhance mark that reuses the EnhanceMarkCondition logic. It can be rebuilt from
 * JSON, and Clone copies its four values.
 */
using Newtonsoft.Json;
namespace EvtaRel.Duel {

    public class HpEnhanceMarkCondition : EnhanceMarkCondition {
        [JsonConstructor]
        public HpEnhanceMarkCondition(int sourceCardId, int conditionId, int areaConditionId, bool isIncrease)
            : base(sourceCardId, conditionId, areaConditionId, isIncrease) { }

        public override object Clone() {
            return new HpEnhanceMarkCondition(SourceCardId, ConditionId, AreaConditionId, IsIncrease);
        }
    }
}
