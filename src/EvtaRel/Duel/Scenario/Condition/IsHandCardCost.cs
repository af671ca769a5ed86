/*
 * A scenario condition met when every card in the player's hand has a cost, read from card data
 * looked up by name, exactly equal to Cost.
 */
using Newtonsoft.Json;

namespace EvtaRel.Duel.Scenario.Condition
{
    public class IsHandCardCost : ICondition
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
                // The first card with any other cost fails the check; an empty hand passes.
                if (cardData.cost != Cost)
                {
                    return false;
                }
            }

            return true;
        }
    }
}
