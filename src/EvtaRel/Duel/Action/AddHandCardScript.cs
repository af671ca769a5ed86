/*
 * A debug-only script that creates a card by name and puts it into a player's hand. It takes a new
 * id from the duel's token counter and reads the cost from the card data. It registers the card as
 * a token or as a deck card, then adds it to the hand by that id.
 */
using EvtaRel.Data;
using Newtonsoft.Json;

namespace EvtaRel.Duel.Action
{
    public class AddHandCardScript : DuelActionBase
    {
        [JsonProperty] private readonly string cardName;
        [JsonProperty] private readonly int level;
        [JsonProperty] private readonly bool isToken;
        /// <summary>
        /// Defaults give a level 1, non-token card when only a name is passed.
        /// </summary>
        public AddHandCardScript(PlayerNo playerNo, string cardName, int level = 1, bool isToken = false) : base(playerNo) { this.cardName = cardName; this.level = level; this.isToken = isToken; }

        public override bool Validate(global::EvtaRel.Duel.Duel duel)
        {
            return duel.IsDebugUsable;
        }

        public override System.Collections.Generic.List<Execution.IExecution> Process(global::EvtaRel.Duel.Duel duel)
        {
            var executions = new System.Collections.Generic.List<Execution.IExecution>();
            // The same id links the registration execution with AddHandCard below.
            int cardIndex = duel.GetNextTokenId(playerNo);
            CardData cardData = duel.CardFactory.GetCardData(cardName);
            var cardDesc = new CardDesc(cardName, cardIndex, level, playerNo, cardData.cost, true, false, false);
            // The isToken field chooses which registration execution is emitted.
            if (isToken == true)
                executions.Add(new Execution.RegisterTokenCard(playerNo, cardDesc));
            else
                executions.Add(new Execution.RegisterCardToDeckScript(playerNo, cardDesc));

            // Added after registration, so the id refers to an already registered card when the
            // hand addition runs.
            executions.Add(new Execution.AddHandCard(playerNo, cardIndex));
            return executions;
        }
    }
}
