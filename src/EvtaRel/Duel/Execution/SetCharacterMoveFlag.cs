/*
 * Passes a character's before and after position indexes for a move to the character in a card's
 * slot.
 */
using Newtonsoft.Json;
using System.Runtime.CompilerServices;

namespace EvtaRel.Duel.Execution
{
    class SetCharacterMoveFlag : ExecutionBase
    {
        [JsonProperty]
        readonly int cardId;
        [JsonProperty]
        readonly int beforeIndex;
        [JsonProperty]
        readonly int afterIndex;
        public SetCharacterMoveFlag(int cardId, int beforeIndex, int afterIndex) { this.cardId = cardId; this.beforeIndex = beforeIndex; this.afterIndex = afterIndex; }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Execute(Duel duel)
        {
            var battlefield = duel.Battlefield;
            var slot = battlefield.FindSlot(cardId);

            // The slot is found by card id when the step runs, and a card with no slot is skipped.
            if (slot is null == false)
            {
                var character = slot.GetCharacter();

                // Both indexes go to the character in one call, in before-then-after order.
                character.SetCharacterMoveFlag(beforeIndex, afterIndex);
            }
        }
    }
}
