/*
 * Scenario condition that passes when FindCardByName with CardName returns a card from the chosen
 * player's hand; a null result means the card is not held.
 */
using Newtonsoft.Json;

namespace EvtaRel.Duel.Scenario.Condition
{
    public class IsCardOnHand : ICondition
    {
        [JsonProperty]
        public string CardName;
        [JsonProperty]
        [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        public PlayerNo PlayerNo;

        public bool Check(Duel duel)
        {
            var playerHand = duel.GetPlayer(PlayerNo).GetHand();
            CardDesc findCardByName = playerHand.FindCardByName(CardName);
            return (findCardByName != null);
        }

    }
}
