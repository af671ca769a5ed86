/*
 * Scenario condition that passes when the duel's WaveTurn equals the configured turn exactly.
 */
using Newtonsoft.Json;

namespace EvtaRel.Duel.Scenario.Condition
{
    public class IsWaveTurn : ICondition
    {
        [JsonProperty]
        public int WaveTurn;

        public bool Check(Duel duel)
        {
            return duel.WaveTurn == WaveTurn;
        }

    }
}
