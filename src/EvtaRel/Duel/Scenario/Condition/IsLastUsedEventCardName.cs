/*
 * Scenario condition that passes when GetCardName turns the last used event card's id into
 * CardName; with no card recorded it fails.
 */
using Newtonsoft.Json;

namespace EvtaRel.Duel.Scenario.Condition
{
    public class IsLastUsedEventCardName : ICondition
    {
        [JsonProperty]
        public string CardName;
        public bool Check(Duel duel)
        {
            if (duel.LastUsedEventCardInfo == null)
            {
                return false;
            }
            int cardId = duel.LastUsedEventCardInfo.cardId;
            return duel.GetCardName(cardId) == CardName;
        }
    }
}
