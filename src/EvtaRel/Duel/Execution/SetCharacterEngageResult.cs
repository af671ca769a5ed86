/*
 * Stores a combat result on the character in a card's slot and marks that character with the
 * combat flag.
 */
using Newtonsoft.Json;
using System.Runtime.CompilerServices;

namespace EvtaRel.Duel.Execution
{
    class SetCharacterEngageResult : ExecutionBase
    {
        [JsonProperty]
        readonly int cardId;
        [JsonProperty]
        readonly CombatCharacterResult engageResult;
        public SetCharacterEngageResult(int cardId, CombatCharacterResult engageResult) { this.cardId = cardId; this.engageResult = engageResult; }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Execute(Duel duel)
        {
            var battlefield = duel.Battlefield;
            var slot = battlefield.FindSlot(cardId);

            // Both the flag and the result depend on this check, so an unknown card id leaves
            // neither behind.
            if (slot is null == false)
            {
                var character = slot.GetCharacter();

                // 交戦フラグを立てる。
                character.SetFlag(CharacterFlag.Combat);

                // The combat flag is set first, just above, and the result is stored after it.
                character.EngageResult = engageResult;
            }
        }
    }
}
