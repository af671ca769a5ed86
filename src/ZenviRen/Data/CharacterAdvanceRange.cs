/*
 * Holds serialized settings for a ranged character's firing motion: its duration, DOTween easing,
 * distance, fire action kind and fire timing. Every setter is private and marked JsonProperty, so
 * Json.NET deserialization sets the values, and the three enums are stored as their names.
 */
using DG.Tweening;
using IxmeZa;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace ZenviRen.Data
{
    public class CharacterAdvanceRange
    {
        [JsonProperty]
        [FloatRange(0, 3f)]
        [CustomLabel("사격 동작 시간")]
        public float FireActionDuration { get; private set; }
        [JsonConverter(typeof(StringEnumConverter))]
        [CustomLabel("사격 동작 이징")]
        [JsonProperty]
        public Ease FireActionEase { get; private set; }
        [CustomLabel("사전 동작 거리")]
        [JsonProperty]
        public float FireActionDistance { get; private set; }
        [CustomLabel("사격 타입")]
        [JsonProperty]
        [JsonConverter(typeof(StringEnumConverter))]
        public FireAction FireActionType { get; private set; }
        [JsonConverter(typeof(StringEnumConverter))]
        [CustomLabel("발사 타이밍")]
        [JsonProperty]
        public FireTiming FireTiming { get; private set; }
    }
}
