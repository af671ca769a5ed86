/*
 * Scenario condition that passes when DuelCalculator finds strictly fewer than Count matched slots
 * for the player, with all three flags true; Count 0 never passes.
 */
using System;
using System.Linq;
using Newtonsoft.Json;

namespace EvtaRel.Duel.Scenario.Condition
{
    public class IsMatchedSlotsLessThan : ICondition
    {
        [JsonProperty]
        [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        public PlayerNo PlayerNo;
        [JsonProperty]
        public int Count;
        public bool Check(Duel duel)
        {
            return DuelCalculator.GetMatchedSlots(duel, PlayerNo, true, true, true).Count < Count;
        }
    }
}
