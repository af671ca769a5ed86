/*
 * Clears the before-index and after-index flags from the character that holds a card, and resets
 * the duel's combat flag. Each character flag is removed only when it is present in the
 * character's flag map.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace EvtaRel.Duel.Execution
{
    class RemoveCharacterMoveIndexFlag : ExecutionBase
    {
        [JsonProperty]
        private readonly int cardId;

        [MethodImpl(MethodImplOptions.NoInlining)]
        [JsonConstructor]
        public RemoveCharacterMoveIndexFlag(int cardId)
        {
            this.cardId = cardId;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Execute(Duel duel)
        {
            Battlefield battlefield = duel.Battlefield;
            Slot slot = battlefield.FindSlot(this.cardId);
            // When no slot holds the card, the character flags are left alone.
            if (slot != null)
            {
                Character character = slot.GetCharacter();
                if (character.GetFlags().ContainsKey(CharacterFlag.BeforeIndex))
                {
                    character.RemoveFlag(CharacterFlag.BeforeIndex);
                }
                if (character.GetFlags().ContainsKey(CharacterFlag.AfterIndex))
                {
                    character.RemoveFlag(CharacterFlag.AfterIndex);
                }
            }

            // This step runs even when the card is not on the battlefield, so CombatOccured is
            // removed on every execute.
            duel.Flags.Remove(DuelFlag.CombatOccured);
        }
    }
}
