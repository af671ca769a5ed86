/*
 * Marks a card available or unavailable and keeps the card's hand-card UI executions in step with
 * that state. Making it unavailable appends the stored UI execution to the card's list; making it
 * available removes every matching entry.
 */
using CardDesc = EvtaRel.CardDesc;

namespace EvtaRel.Duel.Execution
{
    public class SetCardAvailableStatus : ExecutionBase
    {
        [Newtonsoft.Json.JsonProperty]
        private readonly int cardId;

        [Newtonsoft.Json.JsonProperty]
        private readonly bool isAvailable;

        [Newtonsoft.Json.JsonProperty]
        private readonly HandCardCardAvailableUIExecution handCardAvailableExecution;
        public SetCardAvailableStatus(int cardId, bool isAvailable, HandCardCardAvailableUIExecution handCardAvailableExecution) { this.cardId = cardId; this.isAvailable = isAvailable; this.handCardAvailableExecution = handCardAvailableExecution; }

        public override void Execute(Duel duel)
        {
            CardDesc cardDesc = duel.FindCardDesc(this.cardId);
            cardDesc.IsCardAvailable = this.isAvailable;
            if (!this.isAvailable)
            {
                // The entry is added on each unavailable call, so repeated calls leave several
                // entries in the list.
                cardDesc.HandCardUIExecutions.Add(this.handCardAvailableExecution);
                return;
            }

            System.Collections.Generic.List<IExecution> handCardUIExecutions = cardDesc.HandCardUIExecutions;
            // The loop walks backwards so that RemoveAt does not shift entries not yet visited;
            // with matches at 1 and 3, removing 3 first keeps index 1 valid.
            for (int i = handCardUIExecutions.Count - 1; i >= 0; i--)
            {
                var handCardAvailableExecution = handCardUIExecutions[i] as HandCardCardAvailableUIExecution;
                // The as-cast skips entries of other execution types, and a match is decided by
                // IsSameExecution, not by reference.
                if (handCardAvailableExecution != null && handCardAvailableExecution.IsSameExecution(this.handCardAvailableExecution))
                {
                    handCardUIExecutions.RemoveAt(i);
                }
            }
        }
    }
}
