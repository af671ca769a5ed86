/*
 * Sets the stack count of a stacking condition on a character found by source id.
 */
using Newtonsoft.Json;
using System.Runtime.CompilerServices;

namespace EvtaRel.Duel.Execution
{
    public class SetStackConditionValue : ExecutionBase
    {
        [JsonProperty]
        readonly int sourceId;
        [JsonProperty]
        readonly int conditionId;
        [JsonProperty]
        readonly int value;
        public SetStackConditionValue(int sourceId, int conditionId, int value) { this.sourceId = sourceId; this.conditionId = conditionId; this.value = value; }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Execute(Duel duel)
        {
            Character character = duel.Battlefield.FindCharacter(this.sourceId);
            
            // An unknown source id ends the step before any condition lookup happens.
            if(character is null == false)
            {
                // The cast gives null for a missing id or for a condition that does not stack, and
                // the inner check then skips the write.
                StackCondition condition = character.FindConditionById(this.conditionId) as StackCondition;

                if (condition is null == false)
                {
                    // value replaces StackCount outright. For example, value 2 on a count of 5
                    // leaves 2.
                    condition.StackCount = this.value;
                }
            }
        }
    }
}
