/*
 * Removes a condition from a battlefield slot when executed. The slot is fetched directly by its
 * enum value instead of being found through a card.
 */
using System.Runtime.CompilerServices;
using Newtonsoft.Json;

namespace EvtaRel.Duel.Execution
{
    class RemoveSlotCondition : ExecutionBase
    {
        [JsonProperty]
        public SlotEnum SlotEnum;

        [JsonProperty]
        public int ConditionId;
        public RemoveSlotCondition(SlotEnum slotEnum, int conditionId) { this.SlotEnum = slotEnum; this.ConditionId = conditionId; }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Execute(Duel duel)
        {
            Battlefield battlefield = duel.Battlefield;
            Slot slot = battlefield.GetSlot(this.SlotEnum);
            slot.RemoveSlotCondition(this.ConditionId);
        }
    }
}
