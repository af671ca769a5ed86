/*
 * Overwrites the Turn value of the character in a card's slot.
 */
using Newtonsoft.Json;
using System.Runtime.CompilerServices;

namespace EvtaRel.Duel.Execution
{
    public class SetCharacterTurn : ExecutionBase
    {
        [JsonProperty]
        readonly int cardId;
        [JsonProperty]
        readonly int resultTurn;
        public SetCharacterTurn(int cardId, int resultTurn) { this.cardId = cardId; this.resultTurn = resultTurn; }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Execute(Duel duel)
        {
            var battlefield = duel.Battlefield;
            var slot = battlefield.FindSlot(cardId);

            // A card that has no slot is skipped.
            if (slot is null == false)
            {
                var character = slot.GetCharacter();

                // resultTurn is assigned as it is. For example, a step built with 3 leaves Turn at
                // 3, whatever value it held before.
                character.Turn = resultTurn;
            }
        }
    }
}
