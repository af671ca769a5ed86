/*
 * Scenario condition that passes when the chosen player's HP is zero or below, so overkill damage
 * still counts.
 */
using Newtonsoft.Json;

namespace EvtaRel.Duel.Scenario.Condition
{
    public class IsPlayerDead : ICondition
    {
        [JsonProperty]
        [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        public PlayerNo PlayerNo;
        
        public bool Check(Duel duel)
        {
            return duel.GetPlayer(PlayerNo).HP <= 0;
        }
    }
}
