/*
 * Scenario condition that holds while the duel has the given flag; JSON names the flag by its enum
 * name.
 */
using JetBrains.Annotations;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace EvtaRel.Duel.Scenario.Condition
{
    public class IsFlagOn : ICondition
    {
        [JsonProperty]
        [JsonConverter(typeof(StringEnumConverter))]
        [UsedImplicitly]
        public DuelFlag Flag;

        public bool Check(Duel duel)
        {
            return duel.HasFlag(Flag);
        }
    }
}
