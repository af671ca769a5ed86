/*
 * Disables a card's trigger and records that change for the UI. On execute it finds the card
 * anywhere in the duel, marks its trigger unusable and appends the stored trigger UI execution to
 * the card's UI execution list.
 */
using System.Runtime.CompilerServices;

using EvtaRel.Data;

using Newtonsoft.Json;

namespace EvtaRel.Duel.Execution
{
    class RemoveCardTrigger : ExecutionBase
    {
        [JsonProperty]
        private readonly int cardId;

        [JsonProperty]
        private readonly HandCardTriggerUIExecution execution;
        public RemoveCardTrigger(int cardId, HandCardTriggerUIExecution execution) { this.cardId = cardId; this.execution = execution; }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Execute(Duel duel)
        {
            CardDesc card = duel.FindCardDesc(cardId);
            // A card id that does not resolve is ignored, so neither the usable flag nor the UI
            // list changes.
            if (card != null)
            {
                card.IsTriggerUsable = false;
                card.HandCardUIExecutions.Add(this.execution);
            }
        }
    }
}
