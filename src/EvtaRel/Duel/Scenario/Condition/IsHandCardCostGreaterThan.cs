/*
 * A scenario condition met when any card in the player's hand has a cost, read from card data
 * looked up by name, above Cost.
 */
using Newtonsoft.Json;

namespace EvtaRel.Duel.Scenario.Condition
{
    public class IsHandCardCostGreaterThan : ICondition
    {
        [JsonProperty]
        public PlayerNo PlayerNo;

        [JsonProperty]
        public int Cost;

        public bool Check(Duel duel)
        {
            Player player = duel.GetPlayer(PlayerNo);
            Hand hand = player.GetHand();


            foreach (var id in hand.CardIdList)
            {
                CardDesc cardDesc = hand.FindCardById(id);
                EvtaRel.Data.CardData cardData =
                    duel.CardFactory.GetCardData(cardDesc.Name);
                // Strictly greater, so a card costing exactly Cost does not count; an empty hand
                // gives false.
                if (cardData.cost > Cost)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
