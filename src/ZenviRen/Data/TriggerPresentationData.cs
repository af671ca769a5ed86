/*
 * Describes how a trigger is presented: projectile, hit reaction, duration, and per-key timing,
 * easing and prefab tables. The JSON constructor fills every missing argument with a default,
 * reading DB.PresentationDataRepository and DB.CardDataRepository while it does so. It then calls
 * OverrideTriggerData, which can swap the timing, easing or prefab table for the one held by
 * another named trigger presentation. TryGetTriggerTiming reads the final timing table with a
 * caller-supplied fallback.
 */
using IxmeZa;
using EvtaRel.Data;
using Newtonsoft.Json;
using System.Collections.Generic;
using DG.Tweening;

namespace ZenviRen.Data
{
    public partial class TriggerPresentationData
    {
        [LineHeader("사용할 함수 이름")]
        public string FunctionName { get; private set; }

        //------------------------------------------
        //투사체
        [ToggleGroupBegin(ToggleActive.WhenTrue), DataDescription("이 값을 체크 안했는데 투사체인 경우 Default에서 값을 찾아오게 됩니다.")]
        [CustomLabel("투사체 값 덮어쓰기"), LineHeader("투사체")]
        public bool IsProjectile { get; private set; }
        [ToggleGroupEnd]
        [CustomLabel("투사체 정보")]
        public ProjectileData ProjectileData { get; private set; }

        //------------------------------------------
        //트리거 피격
        [ToggleGroupBegin(ToggleActive.WhenTrue), CustomLabel("트리거시 값 덮어쓰기")]
        [LineHeader("트리거 피격")]
        public bool IsOverrideHit { get; private set; }
        [ToggleGroupEnd, CustomLabel("피격")]
        public CharacterHitData HitData { get; private set; }

        [LineHeader("트리거 값 불러오기")]
        public TriggerDataOverride TriggerDataOverride { get; private set; }

        //------------------------------------------
        [LineHeader("트리거 연출 지속시간")]
        public float Duration { get; private set; }

        [LineHeader("트리거 타이밍"), CollectionLimit(10)]
        public Dictionary<string, float> TriggerTiming { get; private set; }

        [LineHeader("트리거 이징")]
        public Dictionary<string, Ease> TriggerEasing { get; private set; }

        [LineHeader("트리거 프리팹"), ResourcePath(typeof(UnityEngine.GameObject), ".prefab")]
        [DataDescription("BundleResources폴더 밑에 있는 Prefab 리소스만 설정해주세요.")]
        public Dictionary<string, TriggerPrefab> TriggerPrefab { get; private set; }

        //------------------------------------------
        [DebugModeProperty]
        public Dictionary<string, string> TriggerDiscription { get; set; }

        /// <summary>
        /// All other arguments are null or false, so the object gets the repository's default
        /// projectile, the Default card's hit data and a newly built TriggerDataOverride.
        /// </summary>
        public TriggerPresentationData(string functionName)
            : this(0f, false, false, null, null, null, null, null, null, null, functionName)
        {
        }

        [JsonConstructor]
        public TriggerPresentationData(float duration, bool isProjectile, bool isOverrideHit, ProjectileData projectileData, CharacterHitData hitData, Dictionary<string, float> triggerTiming, Dictionary<string, Ease> triggerEasing, Dictionary<string, TriggerPrefab> triggerPrefab, Dictionary<string, string> triggerDiscription, TriggerDataOverride triggerDataOverride, string functionName)
        {
            FunctionName = functionName;
            Duration = duration;
            IsOverrideHit = isOverrideHit;
            IsProjectile = isProjectile;
            // A null projectile is replaced by Clone() of the repository's default projectile
            // data.
            ProjectileData = projectileData != null ? projectileData : DB.PresentationDataRepository.Data.ProjectileData.Clone();
            // A hitData argument is discarded unless isOverrideHit is true, even when it is
            // non-null; otherwise the Default card presentation's common hit is used.
            HitData = isOverrideHit ? hitData : DB.CardDataRepository.GetCardPresentationData("Default").Common.Hit;
            TriggerDataOverride = triggerDataOverride != null ? triggerDataOverride : new TriggerDataOverride();
            TriggerTiming = triggerTiming ?? new Dictionary<string, float>();
            TriggerEasing = triggerEasing ?? new Dictionary<string, Ease>();
            TriggerDiscription = triggerDiscription ?? new Dictionary<string, string>();
            TriggerPrefab = triggerPrefab ?? new Dictionary<string, TriggerPrefab>();

            // Runs last, so an override replaces whatever timing, easing or prefab table the
            // arguments supplied.
            OverrideTriggerData();
        }

        void OverrideTriggerData()
        {
            TriggerDataOverride data = TriggerDataOverride;
            // Each of the three tables is checked on its own, so one can come from another
            // presentation while the others stay as given. The assigned dictionary is the same
            // instance the source holds, so changes to it show in both objects.
            if (data.TriggerTimingOverride.UseDefault == false)
            {
                var sourceData = data.TriggerTimingOverride;
                TriggerTiming = GetTriggerPresData(sourceData).TriggerTiming;
            }

            if (data.TriggerEasingOverride.UseDefault == false)
            {
                var sourceData = data.TriggerEasingOverride;
                TriggerEasing = GetTriggerPresData(sourceData).TriggerEasing;
            }

            if (data.TriggerPrefabOverride.UseDefault == false)
            {
                var sourceData = data.TriggerPrefabOverride;
                TriggerPrefab = GetTriggerPresData(sourceData).TriggerPrefab;
            }
        }

        TriggerPresentationData GetTriggerPresData(TriggerDataSource sourceData)
        {
            string triggerPresName = sourceData.SourceName;
            var presNames = DB.CardDataRepository.GetAllTriggerPresNames();

            TriggerPresentationData loadData = null;
            // A source name outside GetAllTriggerPresNames, or one whose lookup returns null,
            // falls through to a new empty-named presentation, whose tables start empty.
            if (presNames != null && presNames.Contains(triggerPresName))
            {
                var data = DB.CardDataRepository.GetTriggerPresentationData(triggerPresName);
                if (data != null)
                    loadData = data;
            }

            if (loadData == null)
                loadData = new TriggerPresentationData(string.Empty);

            return loadData;
        }

        public float TryGetTriggerTiming(string key, float defaultValue = 0)
        {
            // For example, TryGetTriggerTiming("Hit", 0.5f) returns 0.5 when "Hit" has no entry,
            // and a call without a default returns 0.
            return TriggerTiming.TryGetValue(key, out float value) ? value : defaultValue;
        }
    }
}
