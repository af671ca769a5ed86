/*
 * Holds when the duel's current phase equals Phase, which JSON gives by its enum name.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace EvtaRel.Duel.Scenario.Condition
{
    public class IsPhase : ICondition
    {
        [JsonProperty]
        [JsonConverter(typeof(StringEnumConverter))]
        public Phase Phase;

        public bool Check(Duel duel)
        {
            return duel.Phase == Phase;
        }
    }
}
