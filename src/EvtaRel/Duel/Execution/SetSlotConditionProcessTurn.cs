/*
 * Sets the process turn of every slot condition with a given id, on a slot chosen by SlotEnum.
 */
using Newtonsoft.Json;
using System.Runtime.CompilerServices;

namespace EvtaRel.Duel.Execution
{
    class SetSlotConditionProcessTurn : ExecutionBase
    {
        [JsonProperty]
        readonly SlotEnum slotEnum;
        [JsonProperty]
        readonly int conditionId;
        [JsonProperty]
        readonly int processTurn;
        public SetSlotConditionProcessTurn(SlotEnum slotEnum, int conditionId, int processTurn) { this.slotEnum = slotEnum; this.conditionId = conditionId; this.processTurn = processTurn; }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Execute(Duel duel)
        {
            var battlefield = duel.Battlefield;
            var slot = battlefield.GetSlot(slotEnum);

            // Each condition on the slot is visited, and every one whose ConditionId matches
            // receives processTurn. Duplicate ids are all updated, and no match changes nothing.
            // For example, ids 4, 7, 4 with conditionId 4 update the first and third.
            slot.ForeachSlotCondition((slotCondition) =>
            {
                if (slotCondition.ConditionId == conditionId)
                    slotCondition.ProcessTurn = processTurn;
            });
        }
    }
}
