/*
 * Sets the base attack of the battlefield character found by card id. As with the plain attack
 * setter, an id with no character on the battlefield makes execution return without changes.
 */
namespace EvtaRel.Duel.Execution
{
    public class SetCharacterBaseAtk : ExecutionBase
    {
        public override void Execute(Duel duel)
        {
            var character = duel.Battlefield.FindCharacter(this.CardId);

            if (character == null) return;
            character.SetBaseAttack(this.BaseAtk);
        }

        [Newtonsoft.Json.JsonProperty]
        public readonly int CardId;

        [Newtonsoft.Json.JsonProperty]
        public readonly int BaseAtk;
        public SetCharacterBaseAtk(int cardId, int baseAtk) { this.CardId = cardId; this.BaseAtk = baseAtk; }
    }
}
