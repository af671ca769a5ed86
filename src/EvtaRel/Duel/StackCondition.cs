/*
 * Base for counted conditions. It holds an optional maximum, and a count that each construction
 * sets to 0.
 */
using EvtaRel.Duel.Execution;
using Newtonsoft.Json;

namespace EvtaRel.Duel {
    public abstract class StackCondition : Condition {

        [JsonProperty]
        public readonly int? StackMaxCount;  

        [JsonProperty]
        public int StackCount { get; set; }

        [JsonConstructor]
        protected StackCondition(int sourceCardId, int conditionId, int? stackMaxCount):base(sourceCardId, conditionId) {
            // A null stackMaxCount is stored unchanged.
            StackMaxCount = (stackMaxCount);
            StackCount = 0;
        }
    }

}
