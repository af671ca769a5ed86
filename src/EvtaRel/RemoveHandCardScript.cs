/*
 * Discards one hand card named cardName for the acting player, outside PvP duels. Validate
 * confirms by ordinal, case-sensitive string.Equals that the hand holds such a card. Process
 * relies on that check, because a null result from FindCardByName would make cardDesc.CardId
 * throw.
 */
#nullable enable

using System.Collections.Generic;
using EvtaRel.Duel;
using EvtaRel.Duel.Action;
using EvtaRel.Duel.Execution;
using Newtonsoft.Json;

namespace EvtaRel
{
    public class RemoveHandCardScript: DuelActionBase
    {
        [JsonProperty]
        private readonly string cardName;

        public RemoveHandCardScript(PlayerNo playerNo, string cardName): base(playerNo)
        {
            this.cardName = cardName;
        }

        /// <summary>
        /// Written as Duel.Duel because, inside namespace EvtaRel, the bare name Duel resolves to
        /// the EvtaRel.Duel namespace.
        /// </summary>
        public override bool Validate(Duel.Duel duel)
        {
            if (duel.DuelType.IsPvp())
            {
                return false;
            }

            return duel.GetPlayer(playerNo).GetHand().GetCardList().Exists(card => card.Name.Equals(cardName));
        }

        public override List<IExecution> Process(Duel.Duel duel)
        {
            var executions = new List<IExecution>();
            var cardDesc = duel.GetPlayer(playerNo).GetHand().FindCardByName(cardName);
            // Only one id is discarded, even when the hand holds several cards with that name.
            executions.Add(new DiscardCard(playerNo, new List<int> { cardDesc.CardId }, false));
            
            return executions;
        }
    }
}
