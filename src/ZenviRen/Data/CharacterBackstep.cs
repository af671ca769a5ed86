/*
 * Holds serialized settings for a character's preliminary step: an on/off flag, a duration, a
 * DOTween easing, a distance and a step kind. Json.NET fills the private setters through
 * JsonProperty, storing Ease and BackstepType as enum names. The ToggleGroupBegin and
 * ToggleGroupEnd attributes bracket all five properties, starting at the flag.
 */
using DG.Tweening;
using IxmeZa;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace ZenviRen.Data
{
    /// <summary>
    /// 캐릭터 사전동작
    /// </summary>
    public class CharacterBackstep
    {
        [ToggleGroupBegin(ToggleActive.WhenTrue)]
        [CustomLabel("사전 동작 사용")]
        [JsonProperty]
        public bool UseBackstep { get; private set; }
        [CustomLabel("사전 동작 시간")]
        [JsonProperty]
        [FloatRange(0f, 3f)]
        public float BackstepDuration { get; private set; }
        [JsonProperty]
        [JsonConverter(typeof(StringEnumConverter))]
        [CustomLabel("사전 동작 이동 Ease함수")]
        public Ease BackstepEase { get; private set; }
        [JsonProperty]
        [CustomLabel("사전 동작 거리")]
        public float BackstepDistance { get; private set; }
        [JsonConverter(typeof(StringEnumConverter))]
        [JsonProperty]
        [CustomLabel("사전 동작 타입")]
        [ToggleGroupEnd]
        public BackstepType BackstepType { get; private set; }

        /// <summary>
        /// Copies all five value-type fields, so edits to the copy never reach the original.
        /// </summary>
        public CharacterBackstep Clone()
        {
            var clone = new CharacterBackstep();
            clone.UseBackstep = UseBackstep;
            clone.BackstepDuration = BackstepDuration;
            clone.BackstepEase = BackstepEase;
            clone.BackstepDistance = BackstepDistance;
            clone.BackstepType = this.BackstepType;
            return clone;
        }
    }
}
