/*
 * Holds serialized settings for a melee character's forward step: an on/off flag, a duration, a
 * DOTween easing and a destination kind. The private setters are marked JsonProperty so Json.NET
 * can fill them on load, with enums read and written as names. Otherwise only Clone sets them.
 */
using DG.Tweening;
using IxmeZa;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace ZenviRen.Data
{
    public class CharacterAdvanceMelee
    {
        [CustomLabel("전진 동작 사용")]
        [JsonProperty]
        [ToggleGroupBegin(ToggleActive.WhenTrue)]
        public bool UseAdvanceStep { get; private set; }
        [FloatRange(0, 3f)]
        [CustomLabel("전진 시간")]
        [JsonProperty]
        public float AdvanceDuration { get; private set; }
        [JsonProperty]
        [JsonConverter(typeof(StringEnumConverter))]
        [CustomLabel("전진 이동 Ease함수")]
        public Ease AdvanceEase { get; private set; }
        [JsonProperty]
        [CustomLabel("목적지 타입")]
        [JsonConverter(typeof(StringEnumConverter))]
        [ToggleGroupEnd]
        public DestiationType DestinationType { get; private set; }

        /// <summary>
        /// Copies all four value-type fields, so the copy shares no state with the original.
        /// </summary>
        public CharacterAdvanceMelee Clone()
        {
            var clone = new CharacterAdvanceMelee();
            clone.UseAdvanceStep = UseAdvanceStep;
            clone.AdvanceDuration = AdvanceDuration;
            clone.AdvanceEase = AdvanceEase;
            clone.DestinationType = DestinationType;
            return clone;
        }
    }
}
