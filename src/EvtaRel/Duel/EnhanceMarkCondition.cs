/*
 * Base for enhance marks. When an enhance value changes in the direction this mark watches, it
 * queues an update to a linked area condition.
 */
using System.Collections.Generic;
using EvtaRel.Duel.Execution;
using Newtonsoft.Json;

namespace EvtaRel.Duel {

    public abstract partial class EnhanceMarkCondition : Condition {

        [JsonProperty]
        protected readonly int AreaConditionId;
        [JsonProperty]
        protected readonly bool IsIncrease;
        public EnhanceMarkCondition(int sourceCardId, int conditionId, int areaConditionId, bool isIncrease) : base(sourceCardId, conditionId, null) { this.AreaConditionId = areaConditionId; this.IsIncrease = isIncrease; }

        public List<IExecution> ChangeEnhanceStatus(int targetId, int changeValue) {
            var exes = new List<IExecution>();
            // With IsIncrease true, a change of +2 queues the update while -2 or 0 does nothing.
            // With IsIncrease false, only negative changes qualify. A zero change never qualifies.
            if ((IsIncrease && changeValue > 0) || (!IsIncrease && changeValue < 0)) {
                exes.Add(new SetEnhanceMarkAreaConditionValue(AreaConditionId, SourceCardId, targetId));
            }

            return exes;
        }

    }
}
