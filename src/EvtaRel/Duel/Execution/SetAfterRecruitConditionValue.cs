/*
 * Sets the processed flag on one after-recruit condition of a character, which is found by source
 * id, with the condition found by condition id.
 */
using Newtonsoft.Json;
using System.Runtime.CompilerServices;

namespace EvtaRel.Duel.Execution
{
    public class SetAfterRecruitConditionValue : ExecutionBase
    {
        [JsonProperty]
        readonly int sourceId;
        [JsonProperty]
        readonly int conditionId;
        [JsonProperty]
        readonly bool isProcessed;
        public SetAfterRecruitConditionValue(int sourceId, int conditionId, bool isProcessed) { this.sourceId = sourceId; this.conditionId = conditionId; this.isProcessed = isProcessed; }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Execute(Duel duel)
        {
            var character = duel.Battlefield.FindCharacter(this.sourceId);
            // The 'as' cast gives null when the id matches no condition or matches one of another
            // type, and the check below then leaves the duel unchanged.
            var condition = character.FindConditionById(this.conditionId) as ProcessAfterRecruitCondition;

            if (condition is null == false)
            {
                condition.AblityProcessed = this.isProcessed;
            }
        }
    }
}
