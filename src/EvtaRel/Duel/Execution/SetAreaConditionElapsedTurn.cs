/*
 * Overwrites the elapsed-turn count of a battlefield area condition, which is looked up by its
 * condition id.
 */
using Newtonsoft.Json;
using System.Runtime.CompilerServices;

namespace EvtaRel.Duel.Execution
{
    public class SetAreaConditionElapsedTurn : ExecutionBase
    {
        [JsonProperty]
        readonly int conditionId;
        [JsonProperty]
        readonly int turn;
        public SetAreaConditionElapsedTurn(int conditionId, int turn) { this.conditionId = conditionId; this.turn = turn; }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Execute(Duel duel)
        {
            var areaCondition = duel.Battlefield.FindAreaConditionByConditionId(conditionId);

            // If the condition id is unknown, the step changes nothing and raises no error.
            if (areaCondition is null == false)
            {
                // The stored turn replaces the count instead of being added to it.
                areaCondition.ElapsedTurn = turn;
            }
        }
    }
}
