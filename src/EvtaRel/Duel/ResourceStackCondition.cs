/*
 * Plain stack counter with an optional maximum. It can be rebuilt from JSON, and Clone carries
 * over the current StackCount.
 */
namespace EvtaRel.Duel {

    public class ResourceStackCondition : StackCondition{

        [Newtonsoft.Json.JsonConstructor]
        public ResourceStackCondition(int sourceId, int conditionId, int? stackMaxCount) : base(sourceId, conditionId, stackMaxCount) {}

        public override object Clone(){
            var c = new ResourceStackCondition(SourceCardId, ConditionId, StackMaxCount);
            c.StackCount = StackCount;
            return c;
        }
    }
}
