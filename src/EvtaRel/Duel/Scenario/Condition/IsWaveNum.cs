/*
 * Scenario condition that passes when the current wave's number equals WaveNumber, which JSON
 * gives as an enum name string.
 */
using Newtonsoft.Json;

namespace EvtaRel.Duel.Scenario.Condition
{
    public class IsWaveNum : ICondition
    {
        [JsonProperty]
        [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        public Wave.Number WaveNumber;

        public bool Check(Duel duel)
        {
            return duel.Wave.No == WaveNumber;
        }

    }
}
