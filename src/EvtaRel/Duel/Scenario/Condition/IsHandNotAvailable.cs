/*
 * Scenario condition that passes when no card in the given player's hand is marked available, so
 * an empty hand also passes.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace EvtaRel.Duel.Scenario.Condition
{
    public class IsHandNotAvailable : ICondition
    {
        [JsonConverter(typeof(StringEnumConverter))]
        public PlayerNo PlayerNo;

        public bool Check(Duel duel)
        {
            var hand = duel.GetPlayer(PlayerNo).GetHand();
            var cards = hand.GetCardList();
            foreach (var card in cards)
            {
                // The first available card settles the result as false.
                if (card.IsCardAvailable){
                    return false;
                }
            }

            return true;
        }
    }
}
