/*
 * Describes a character-appear visual setting deserialized from JSON, with ease enums stored as
 * names through StringEnumConverter and editor attributes giving labels, ranges and resource-path
 * pickers. GetClone copies every property into a new instance. HasEffect and HasMaterial report
 * whether the effect and material paths are set.
 */
namespace ZenviRen.Data
{
    using DG.Tweening;
    using IxmeZa;
    using UnityEngine;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Converters;
    using Melvezo;

    public class CharacterAppear
    {
        /// <summary>
        /// ToggleGroupBegin here and ToggleGroupEnd on Material bracket the properties between them
        /// as one group, with the WhenFalse setting tied to this flag.
        /// </summary>
        [JsonProperty]
        [CustomLabel("Default값 사용")]
        [ToggleGroupBegin(ToggleActive.WhenFalse)]
        public bool UseDefault { get; private set; }

        [JsonProperty]
        [CustomLabel("시간")]
        [FloatRange(0f, 3f)]
        public float Duration { get; private set; }

        [JsonProperty]
        [JsonConverter(typeof(StringEnumConverter))]
        [CustomLabel("없어질때 Ease함수")]
        public Ease FadeEase { get; private set; }

        [JsonProperty]
        [JsonConverter(typeof(StringEnumConverter))]
        [CustomLabel("스윕효과 Ease함수")]
        public Ease SweepEase { get; private set; }

        [JsonProperty]
        [FloatRange(0f, 3f)]
        [CustomLabel("지연 시간")]
        public float Delay { get; private set; }

        [JsonProperty]
        [ResourcePath(typeof(GameObject), ".prefab")]
        [DataDescription("BundleResources폴더 밑에 있는 Prefab 리소스만 설정해주세요.", "#aaaaaa66")]
        [CustomLabel("이펙트 프리팹")]
        public string Effect { get; private set; }

        [ToggleGroupEnd]
        [JsonProperty]
        [ResourcePath(typeof(UnityEngine.Material), ".mat")]
        [CustomLabel("매터리얼")]
        [DataDescription("BundleResources폴더 밑에 있는 Prefab 리소스만 설정해주세요.", "#aaaaaa66")]
        public string Material { get; private set; }

        public CharacterAppear GetClone()
        {
            // The object initializer can set the private setters because it runs inside the class.
            // Every member is a value type or an immutable string, so the copy shares nothing that
            // can change.
            var clone = new CharacterAppear
            {
                UseDefault = UseDefault,
                Duration = Duration,
                Delay = Delay,
                Effect = Effect,
                FadeEase = FadeEase,
                SweepEase = SweepEase,
                Material = Material
            };

            return clone;
        }

        public bool HasEffect()
        {
            return !Effect.IsNullOrEmpty();
        }

        public bool HasMaterial()
        {
            return !Material.IsNullOrEmpty();
        }
    }
}
