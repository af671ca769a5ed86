/*
 * Holds a tip sentence key with a minimum and maximum exposure level; the private setters are
 * still filled by Newtonsoft.Json through JsonProperty.
 */
using Newtonsoft.Json;

namespace ZenviRen.Data
{
    public class TipSentenceData
    {
        [JsonProperty]
        public string SentenceKey { get; private set; }

        [JsonProperty]
        public int MinExposureLevel { get; private set; }

        [JsonProperty]
        public int MaxExposureLevel { get; private set; }

        public TipSentenceData() : this(string.Empty, null, null)
        {
        }

        public TipSentenceData(string sentenceKey, int? minExposureLevel, int? maxExposureLevel)
        {
            SentenceKey = sentenceKey;
            // A null bound widens the range: min falls back to 0 and max to 999, so the
            // parameterless constructor gives an empty key spanning 0 to 999.
            MinExposureLevel = minExposureLevel == null ? 0 : (int)minExposureLevel;
            MaxExposureLevel = maxExposureLevel == null ? 999 : (int)maxExposureLevel;
        }
    }
}
