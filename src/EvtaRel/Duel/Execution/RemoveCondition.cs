/*
 * Removes one condition from the character in the slot that holds a given card. The slot is found
 * by card id, and if no slot holds the card the execution does nothing.
 */
using System.Runtime.CompilerServices;
using Newtonsoft.Json;


namespace EvtaRel.Duel.Execution
{
    class RemoveCondition : ExecutionBase
    {
        [JsonProperty]
        public readonly int CardId;

        [JsonProperty]
        public readonly int ConditionId;
        public RemoveCondition(int cardId, int conditionId) { this.CardId = cardId; this.ConditionId = conditionId; }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Execute(Duel duel)
        {
            Battlefield battlefield = duel.Battlefield;
            Slot slot = battlefield.FindSlot(this.CardId);
            if (slot != null)
            {
                Character character = slot.GetCharacter();
                character.RemoveCondition(this.ConditionId);
            }
        }
    }
}
