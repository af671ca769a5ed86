/*
 * Removes a condition from one battlefield slot on execute, using the same GetSlot and
 * RemoveSlotCondition steps as RemoveSlotCondition. Its slot and condition id are private JSON
 * fields that are filled when the record is deserialized.
 */
using Newtonsoft.Json;
using System.Runtime.CompilerServices;

namespace EvtaRel.Duel.Execution
{
    public class RemoveSlotShield : ExecutionBase
    {
        [JsonProperty]
        private readonly SlotEnum slotEnum;

        [JsonProperty]
        private readonly int conditionId;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Execute(Duel duel)
        {
            Battlefield battlefield = duel.Battlefield;
            Slot slot = battlefield.GetSlot(this.slotEnum);
            slot.RemoveSlotCondition(this.conditionId);
        }
    }
}
