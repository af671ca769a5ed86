/*
 * Holds when the player whose turn it is equals PlayerNo, which JSON gives by its enum name.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace EvtaRel.Duel.Scenario.Condition
{
    public class IsTurnSide : ICondition
    {
        [JsonProperty]
        [JsonConverter(typeof(StringEnumConverter))]
        public PlayerNo PlayerNo;

        public bool Check(Duel duel)
        {
            return duel.TurnSide == PlayerNo;
        }
    }
}
