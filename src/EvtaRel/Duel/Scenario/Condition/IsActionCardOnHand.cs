/*
 * A scenario condition that is met when the chosen player's hand holds at least one card whose
 * card data, looked up by name through the duel's card factory, has card type EventCard; an empty
 * hand gives false.
 */
using Newtonsoft.Json;

namespace EvtaRel.Duel.Scenario.Condition
{
    public class IsActionCardOnHand : ICondition
    {
        [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        public PlayerNo PlayerNo;

        public bool Check(Duel duel)
        {
            Hand hand = duel.GetPlayer(PlayerNo).GetHand();

            foreach(var card in hand.GetCardList())
            {
                Data.CardData cardData = duel.CardFactory.GetCardData(card.Name);
                if(cardData.cardType == Data.CardType.EventCard)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
