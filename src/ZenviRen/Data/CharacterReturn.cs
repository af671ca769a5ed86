/*
 * Holds serialized settings for a character's return: a wait before returning, the return duration
 * and its DOTween easing. Json.NET stores them, writing the easing as its enum name.
 */
using DG.Tweening;
using IxmeZa;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace ZenviRen.Data
{
    public class CharacterReturn 
    {
        [JsonProperty]
        [CustomLabel("귀환 전 대기시간")]
        [FloatRange(0, 3f)]
        public float ReturnWaitDuration { get; private set; }

        [FloatRange(0, 3f)]
        [CustomLabel("귀환 시간")]
        [JsonProperty]
        public float ReturnDuration { get; private set; }
        [JsonConverter(typeof(StringEnumConverter))]
        [JsonProperty]
        [CustomLabel("귀환 Ease함수")]
        public Ease ReturnEase { get; private set; }

        /// <summary>
        /// Copies all three value-type fields into a fresh instance.
        /// </summary>
        public CharacterReturn Clone()
        {
            var clone = new CharacterReturn();
            clone.ReturnWaitDuration = ReturnWaitDuration;
            clone.ReturnDuration = ReturnDuration;
            clone.ReturnEase = ReturnEase;
            return clone;
        }
    }
}
