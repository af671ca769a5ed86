/*
 * Scenario condition that holds while the duel does not have the given flag; JSON names the flag
 * by its enum name.
 */
using JetBrains.Annotations;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace EvtaRel.Duel.Scenario.Condition
{
    public class IsFlagOff : ICondition
    {
        [JsonProperty]
        [JsonConverter(typeof(StringEnumConverter))]
        [UsedImplicitly]
        public DuelFlag Flag;

        public bool Check(Duel duel)
        {
            return !duel.HasFlag(Flag);
        }
    }
}
