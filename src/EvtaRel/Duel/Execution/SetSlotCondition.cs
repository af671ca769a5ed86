/*
 * Adds a condition to a battlefield slot chosen by its SlotEnum position, not by a card in that
 * slot.
 */
using Newtonsoft.Json;
using System.Runtime.CompilerServices;

namespace EvtaRel.Duel.Execution
{
    class SetSlotCondition : ExecutionBase
    {
        [JsonProperty]
        public SlotEnum SlotEnum;

        [JsonProperty]
        public SlotCondition SlotCondition;
        public SetSlotCondition(SlotEnum slotEnum, SlotCondition slotCondition) { this.SlotEnum = slotEnum; this.SlotCondition = slotCondition; }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Execute(Duel duel)
        {
            var battlefield = duel.Battlefield;
            // The slot comes straight from its position, and no character is looked up before the
            // condition is set on it.
            var slot = battlefield.GetSlot(this.SlotEnum);

            slot.SetSlotCondition(this.SlotCondition);
        }
    }
}
