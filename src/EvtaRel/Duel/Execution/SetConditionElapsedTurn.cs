/*
 * Overwrites the elapsed-turn count of one condition on a character that is found by card id.
 */
using Newtonsoft.Json;
using System.Runtime.CompilerServices;

namespace EvtaRel.Duel.Execution
{
    class SetConditionElapsedTurn : ExecutionBase
    {
        [JsonProperty]
        readonly int cardId;
        [JsonProperty]
        readonly int conditionId;
        [JsonProperty]
        readonly int turn;
        public SetConditionElapsedTurn(int cardId, int conditionId, int turn) { this.cardId = cardId; this.conditionId = conditionId; this.turn = turn; }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Execute(Duel duel)
        {
            var battlefield = duel.Battlefield;
            // Unlike the slot-based steps, the character is looked up directly on the battlefield,
            // and a null result skips the update.
            var character = battlefield.FindCharacter(cardId);

            if (character is null == false)
            {
                // The character's own method is responsible for matching conditionId to a
                // condition.
                character.SetConditionElapsedTurn(conditionId, turn);
            }
        }
    }
}
