/*
 * Holds one mutable flag, AblityProcessed, which is serialized to JSON and kept by Clone. This
 * class adds no handlers of its own.
 */
using EvtaRel.Duel.Execution;
using Newtonsoft.Json;

namespace EvtaRel.Duel {
    public class ProcessAfterRecruitCondition : Condition {
        [JsonProperty]
        public bool AblityProcessed { get; set; } = false;
        /// <summary>
        /// The constructor value replaces the property's default of false.
        /// </summary>
        public ProcessAfterRecruitCondition(int sourceCardId, int conditionId, bool ablityProcessed)
            : base(sourceCardId, conditionId) {
            AblityProcessed = ablityProcessed;
        }

        public override object Clone() {
            return new ProcessAfterRecruitCondition(SourceCardId, ConditionId, AblityProcessed);
        }
    }

}
