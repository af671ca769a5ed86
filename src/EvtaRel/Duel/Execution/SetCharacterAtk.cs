/*
 * Sets the attack of the battlefield character found by card id. If no character on the
 * battlefield has that id, execution returns without changing anything.
 */
namespace EvtaRel.Duel.Execution
{
    public class SetCharacterAtk : ExecutionBase
    {
        [Newtonsoft.Json.JsonConstructor]
        public SetCharacterAtk(int cardId, int atk, int? modifeidAtk = null)
        {
            CardId = cardId;
            Atk = atk;
            ModifiedAtk = modifeidAtk;
        }

        public override void Execute(Duel duel)
        {
            var character = duel.Battlefield.FindCharacter(CardId);

            // The null check means a missing character is passed over quietly instead of raising
            // an error.
            if (character == null) return;
            character.SetAttack(Atk);
        }

        [Newtonsoft.Json.JsonProperty]
        public readonly int CardId;

        [Newtonsoft.Json.JsonProperty]
        public readonly int Atk;

        [Newtonsoft.Json.JsonProperty]
        public readonly int? ModifiedAtk;
    }
}
