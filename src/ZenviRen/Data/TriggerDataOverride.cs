/*
 * Describes optional overrides for a trigger's timing, easing and prefab, each naming another
 * presentation spec through a TriggerDataSource. The JSON constructor replaces any missing source
 * with an empty one, so the three override properties are never null after construction.
 */
using IxmeZa;
using JetBrains.Annotations;
using Newtonsoft.Json;

namespace ZenviRen.Data
{
    public class TriggerDataOverride
    {
        /// <summary>
        /// Chains with nulls to get three empty sources, then sets UseDefault to true; the JSON
        /// path instead leaves it false unless the JSON sets it.
        /// </summary>
        public TriggerDataOverride() : this(null, null, null)
        {
            UseDefault = true;
        }

        [JsonConstructor]
        public TriggerDataOverride(TriggerDataSource triggerTimingOverride, TriggerDataSource triggerEasingOverride,
            TriggerDataSource triggerPrefabOverride)
        {
            TriggerTimingOverride = triggerTimingOverride ?? new TriggerDataSource();
            TriggerEasingOverride = triggerEasingOverride ?? new TriggerDataSource();
            TriggerPrefabOverride = triggerPrefabOverride ?? new TriggerDataSource();
        }

        /// <summary>
        /// UseDefault is not a constructor parameter, so JsonProperty lets Json.NET assign it
        /// through the private setter after construction.
        /// </summary>
        [JsonProperty]
        [CustomLabel("사용 안함")]
        [ToggleGroupBegin(ToggleActive.WhenFalse)]
        public bool UseDefault { get; private set; }

        [LineHeader("타이밍 불러오기")]
        [JsonProperty]
        public TriggerDataSource TriggerTimingOverride { get; private set; }

        [LineHeader("이징 불러오기")]
        [JsonProperty]
        public TriggerDataSource TriggerEasingOverride { get; private set; }

        [ToggleGroupEnd]
        [LineHeader("프리팹 불러오기")]
        [JsonProperty]
        public TriggerDataSource TriggerPrefabOverride { get; private set; }
    }


    /// <summary>
    /// With no constructor, new instances have UseDefault false and SourceName null until JSON
    /// fills them.
    /// </summary>
    public class TriggerDataSource
    {
        [JsonProperty]
        [CustomLabel("사용 안함")]
        [ToggleGroupBegin(ToggleActive.WhenFalse)]
        public bool UseDefault { get; private set; }

        [JsonProperty]
        [CustomLabel("연출 명세서 이름")]
        [UseCardNameSearchPopup]
        public string SourceName { get; private set; }
    }
}
