/*
 * Sets or clears one flag on the character in a card's slot, with the direction chosen by the
 * isSet field.
 */
using Newtonsoft.Json;
using System.Runtime.CompilerServices;

namespace EvtaRel.Duel.Execution
{
    class SetCharacterFlag : ExecutionBase
    {
        [JsonProperty]
        readonly int cardId;
        [JsonProperty]
        readonly CharacterFlag characterFlag;
        [JsonProperty]
        readonly bool isSet;
        public SetCharacterFlag(int cardId, CharacterFlag characterFlag, bool isSet) { this.cardId = cardId; this.characterFlag = characterFlag; this.isSet = isSet; }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Execute(Duel duel)
        {
            var battlefield = duel.Battlefield;
            var slot = battlefield.FindSlot(cardId);

            // A card that has no slot is skipped without error.
            if (slot is null == false)
            {
                var character = slot.GetCharacter();

                // True calls SetFlag and false calls UnsetFlag, so one step type covers both
                // directions. For example, card 5 with Combat and false clears the combat flag on
                // card 5.
                if (isSet)
                    character.SetFlag(characterFlag);
                else
                    character.UnsetFlag(characterFlag);
            }
        }
    }
}
