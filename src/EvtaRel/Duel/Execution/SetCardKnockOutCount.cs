/*
 * Overwrites a card's knockout count with a fixed value. The card description is looked up by id
 * and its count is replaced, not incremented.
 */
namespace EvtaRel.Duel.Execution
{
    class SetCardKnockOutCount : ExecutionBase
    {
        public override void Execute(Duel duel)
        {
            var cardDesc = duel.FindCardDesc(this.cardId);
            cardDesc.KnockoutCount = this.count;
        }

        [Newtonsoft.Json.JsonProperty]
        private readonly int cardId;

        [Newtonsoft.Json.JsonProperty]
        private readonly int count;
        public SetCardKnockOutCount(int cardId, int count) { this.cardId = cardId; this.count = count; }
    }
}
