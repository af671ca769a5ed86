/*
 * Read-only JSON record pairing a turn number with three cosmic fragment ratios. Its values are
 * set only through deserialization.
 */
using Newtonsoft.Json;

namespace EvtaRel.Data
{
    public class TurnByCosmicFragmentData
    {
        [JsonProperty] public int Turn { get; private set; }
        [JsonProperty] public int CosmicFragment1Ratio { get; private set; }
        [JsonProperty] public int CosmicFragment2Ratio { get; private set; }
        [JsonProperty] public int CosmicFragment3Ratio { get; private set; }
    }
}
