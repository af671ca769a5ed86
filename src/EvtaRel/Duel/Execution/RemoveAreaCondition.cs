/*
 * Removes one area condition, identified by its condition id, from the battlefield when executed,
 * leaving the lookup and removal to Battlefield.RemoveAreaCondition.
 */
using System.Runtime.CompilerServices;
using Newtonsoft.Json;

namespace EvtaRel.Duel.Execution
{
    class RemoveAreaCondition : ExecutionBase
    {
        [JsonProperty]
        public readonly int ConditionId;

        [MethodImpl(MethodImplOptions.NoInlining)]
        [JsonConstructor]
        public RemoveAreaCondition(int conditionId)
        {
            this.ConditionId  = conditionId;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Execute(Duel duel)
        {
            Battlefield battlefield = duel.Battlefield;
            battlefield.RemoveAreaCondition(this.ConditionId);
        }
    }
}
