/*
 * Removes one flag from the character with the stored card id, if the battlefield finds one; the
 * id and the flag are serialized with Json.NET.
 */
using Newtonsoft.Json;

namespace EvtaRel.Duel.Execution
{
    internal class ResetCharacterFlag : ExecutionBase
    {
        [JsonProperty] private readonly int cardId;
        [JsonProperty] private readonly CharacterFlag flag;
        public ResetCharacterFlag(int cardId, CharacterFlag flag) { this.cardId = cardId; this.flag = flag; }

        public override void Execute(Duel duel)
        {
            var battlefield = duel.Battlefield;
            var character = battlefield.FindCharacter(cardId);
            // When no character has this card id, nothing happens and nothing is thrown.
            character?.RemoveFlag(flag);
        }
    }
}
