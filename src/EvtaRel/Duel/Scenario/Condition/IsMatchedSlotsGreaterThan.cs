/*
 * Scenario condition that passes when DuelCalculator finds strictly more than Count matched slots
 * for the player, with all three flags passed as true.
 */
using Newtonsoft.Json;

namespace EvtaRel.Duel.Scenario.Condition
{
    public class IsMatchedSlotsGreaterThan : ICondition
    {
        [JsonProperty]
        [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        public PlayerNo PlayerNo;
        [JsonProperty]
        public int Count;
        public bool Check(Duel duel)
        {
            return DuelCalculator.GetMatchedSlots(duel, PlayerNo, true, true, true).Count > Count;
        }
    }
}
