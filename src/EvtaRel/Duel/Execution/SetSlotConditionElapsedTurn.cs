/*
 * Overwrites the elapsed-turn count of a condition on a slot chosen by SlotEnum.
 */
using Newtonsoft.Json;
using System.Runtime.CompilerServices;

namespace EvtaRel.Duel.Execution
{
    class SetSlotConditionElapsedTurn : ExecutionBase
    {
        [JsonProperty]
        SlotEnum slotEnum;
        [JsonProperty]
        int conditionId;
        [JsonProperty]
        int turn;
        public SetSlotConditionElapsedTurn(SlotEnum slotEnum, int conditionId, int turn) { this.slotEnum = slotEnum; this.conditionId = conditionId; this.turn = turn; }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Execute(Duel duel)
        {
            var slot = duel.Battlefield.GetSlot(slotEnum);

            // The slot's own SetConditionElapsedTurn matches the condition by id, and turn is
            // passed as the new count.
            slot.SetConditionElapsedTurn(conditionId, turn);
        }
    }
}
