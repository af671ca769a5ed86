/*
 * Scenario condition that passes when the duel has a current detail card and its name equals
 * CardName.
 */
using Newtonsoft.Json;

namespace EvtaRel.Duel.Scenario.Condition
{
    public class IsCurrentDetailCard : ICondition
    {
        [JsonProperty]
        public string CardName;
        public bool Check(Duel duel)
        {
            return (duel.currentDetailCard != null) && (duel.currentDetailCard.Name == this.CardName);
        }
    }
}
