/*
 * Clears one flag on the character holding a card id; a card not found on the battlefield makes
 * this a no-op.
 */
using Newtonsoft.Json;

namespace EvtaRel.Duel.Execution
{
    class UnsetCharacterFlag : ExecutionBase
    {
        [JsonProperty] private readonly int cardId;
        [JsonProperty] private readonly CharacterFlag flag;
        public UnsetCharacterFlag(int cardId, CharacterFlag flag) { this.cardId = cardId; this.flag = flag; }

        public override void Execute(Duel duel)
        {
            var battlefield = duel.Battlefield;
            var character = battlefield.FindCharacter(this.cardId);
            if (character == null)
                return;
            
            character.UnsetFlag(this.flag);
        }
    }
}
