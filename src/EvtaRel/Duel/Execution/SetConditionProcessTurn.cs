/*
 * Sets the process turn of one condition on the character in a card's slot.
 */
using Newtonsoft.Json;
using System.Runtime.CompilerServices;

namespace EvtaRel.Duel.Execution
{
    class SetConditionProcessTurn : ExecutionBase
    {
        [JsonProperty]
        readonly int cardId;
        [JsonProperty]
        readonly int conditionId;
        [JsonProperty]
        readonly int processTurn;
        public SetConditionProcessTurn(int cardId, int conditionId, int processTurn) { this.cardId = cardId; this.conditionId = conditionId; this.processTurn = processTurn; }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Execute(Duel duel)
        {
            var battlefield = duel.Battlefield;
            var slot = battlefield.FindSlot(cardId);

            if (slot is null == false)
            {
                var character = slot.GetCharacter();
                // The 'as' cast gives null when the id matches no condition or matches one that is
                // not a ProcessTurnCondition.
                var condition = character.FindConditionById(conditionId) as ProcessTurnCondition;

                // processTurn replaces the stored value; it is not added to it.
                condition.ProcessTurn = processTurn;
            }
        }
    }
}
