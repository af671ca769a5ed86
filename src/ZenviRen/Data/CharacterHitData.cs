/*
 * Holds serialized hit-reaction values: a total duration, a shake strength and a vibrato count,
 * each filled by Json.NET through its private JsonProperty setter.
 */
using IxmeZa;
using Newtonsoft.Json;

namespace ZenviRen.Data
{
    public class CharacterHitData
    {
        [JsonProperty]
        [FloatRange(0, 3f)]
        [CustomLabel("총 걸릴 시간")]
        public float Duration { get; private set; }
        [CustomLabel("흔드는 강도")]
        [JsonProperty]
        public float ShakeStrength { get; private set; }
        [JsonProperty]
        [IntRange(1, 180)]
        [CustomLabel("진동수")]
        public int ShakeVibrato { get; private set; }
    }
}
