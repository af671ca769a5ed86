/*
 * A debug-only script that creates a card by name and puts it into a player's library. Process
 * takes a fresh id from the duel's token counter and reads the cost from the card data. It
 * registers the card either as a token or as a deck card, then adds it to the library by that same
 * id.
 */
using EvtaRel.Data;
using Newtonsoft.Json;

namespace EvtaRel.Duel.Action
{
    public class AddCardToLibraryScript : DuelActionBase
    {
        /// <summary>
        /// The card name is passed to CardFactory.GetCardData in Process, so it must name card data
        /// that exists.
        /// </summary>
        [JsonProperty] private readonly string cardName;
        [JsonProperty] private readonly int level;
        [JsonProperty] private readonly bool isToken;
        public AddCardToLibraryScript(PlayerNo playerNo, string cardName, int level, bool isToken) : base(playerNo) { this.cardName = cardName; this.level = level; this.isToken = isToken; }

        public override bool Validate(global::EvtaRel.Duel.Duel duel)
        {
            return duel.IsDebugUsable;
        }

        public override System.Collections.Generic.List<Execution.IExecution> Process(global::EvtaRel.Duel.Duel duel)
        {
            var executions = new System.Collections.Generic.List<Execution.IExecution>();
            // This id is shared by the register execution and the AddCardToLibrary execution,
            // which tie the two steps to the same card.
            int cardIndex = duel.GetNextTokenId(playerNo);
            CardData cardData = duel.CardFactory.GetCardData(cardName);
            // The cost comes from the card data, not from a constructor argument.
            var cardDesc = new CardDesc(cardName, cardIndex, level, playerNo, cardData.cost, isToken, false, false);
            if (isToken == true)
                executions.Add(new Execution.RegisterTokenCard(playerNo, cardDesc));
            else
                executions.Add(new Execution.RegisterCardToDeckScript(playerNo, cardDesc));

            // This is added after the registration, so the card is registered before the execution
            // that puts it in the library by id.
            executions.Add(new Execution.AddCardToLibrary(playerNo, cardIndex));
            return executions;
        }
    }
}
