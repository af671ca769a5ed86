/*
 * Marks the slot holding a given card as having had its character change, through
 * UpdateCharacterChanged; SlotMatch.Execute later calls CharacterChangeProcessed on every slot.
 */
using Newtonsoft.Json;

namespace EvtaRel.Duel.Execution
{
    class SetSlotCharacterChanged : ExecutionBase
    {
        [JsonProperty] private readonly int cardId;

        [JsonConstructor]
        public SetSlotCharacterChanged(int cardId)
        {
            this.cardId = cardId;
        }

        public override void Execute(Duel duel)
        {
            var battlefield = duel.Battlefield;
            var slot = battlefield.FindSlot(this.cardId);
            // No slot holds the card, so nothing is marked.
            if (slot == null)
                return;
            
            slot.UpdateCharacterChanged();
        }
    }
}
