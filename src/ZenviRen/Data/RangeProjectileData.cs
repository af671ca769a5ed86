/*
 * Keeps projectile settings per ProjectileType together with the selected type, using the same
 * parse-and-fallback scheme as the other selectable containers. Its fallback entries come from
 * DB.PresentationDataRepository.Data.ProjectileData rather than from card presentation data. Clone
 * gives the copy its own dictionary, so adding or replacing entries leaves the original's
 * dictionary alone. The ProjectileBaseData values themselves are shared objects.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using UnityEngine;

namespace ZenviRen.Data
{
    public partial class ProjectileData : SelectableDataContainer<ProjectileType, ProjectileBaseData>
    {
        /// <summary>
        /// Chains to the JSON constructor with nulls, giving ProjectileType.Default and an empty
        /// dictionary.
        /// </summary>
        public ProjectileData() : this(null, null)
        {
        }

        [JsonConstructor]
        public ProjectileData(string projectileType, Dictionary<string, ProjectileBaseData> projectileDictionary)
        {
            ProjectileType = TryToParse(projectileType, ProjectileType.Default);
            ProjectileDictionary = TryToParseDictionary(projectileDictionary);
        }

        [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter)), IxmeZa.CustomLabel("원거리 캐릭터 타입")]
        public ProjectileType ProjectileType { get; private set; }

        [JsonProperty, IxmeZa.Visible("")]        
        public Dictionary<ProjectileType, ProjectileBaseData> ProjectileDictionary { get; private set; }

        [JsonIgnore, IxmeZa.ToggleGroupEnd, LineHeader("현재 원거리 데이터", false, "#B4B4B499", "#ffffff20")]
        public ProjectileBaseData CurrentProjectileData
        {
            get
            {
                return GetData(ProjectileType, true);
            }
            set
            {
                ProjectileDictionary[ProjectileType] = value;
            }
        }

        protected override Dictionary<ProjectileType, ProjectileBaseData> GetDictioanry()
        {
            return ProjectileDictionary;
        }

        protected override Dictionary<ProjectileType, ProjectileBaseData> GetDefaultDictioanry()
        {
            // When neither this instance nor the dictionary returned here has a type, GetData adds
            // a new ProjectileBaseData to this repository-owned dictionary.
            var defaultData = DB.PresentationDataRepository.Data.ProjectileData;
            return defaultData.ProjectileDictionary;
        }

        public ProjectileData Clone()
        {
            // Both properties set by the parameterless constructor are overwritten next. The new
            // dictionary holds the same value references, so editing a ProjectileBaseData through
            // the clone also changes the original.
            var result = new ProjectileData();
            result.ProjectileType = this.ProjectileType;
            result.ProjectileDictionary = new Dictionary<ProjectileType, ProjectileBaseData>();

            foreach (ProjectileType type in this.ProjectileDictionary.Keys)
            {
                result.ProjectileDictionary[type] = this.ProjectileDictionary[type];
            }

            return result;
        }
    }
    public class ProjectilePrefab
    {
        [JsonConstructor]
        public ProjectilePrefab(string prefab)
        {
            Prefab = prefab;
        }

        public ProjectilePrefab()
        {
            // Built without JSON, the path is an empty string rather than null.
            Prefab = string.Empty;
        }

        [JsonProperty, IxmeZa.ResourcePath(typeof(GameObject), ".prefab")]
        public string Prefab { get; private set; }
    }

    public class ProjectileBaseData
    {
        [IxmeZa.ToggleGroupBegin(IxmeZa.ToggleActive.WhenFalse), IxmeZa.CustomLabel("Default값 사용")]
        [JsonProperty]
        public bool UseDefault { get; private set; } = true;

        [JsonProperty, IxmeZa.FloatRange(0f, 3f), IxmeZa.CustomLabel("총 걸릴 시간")]
        public float Duration { get; private set; }

        [JsonProperty, IxmeZa.CustomLabel("투사체 프리팹"), IxmeZa.ResourcePath(typeof(GameObject), ".prefab")]
        public string ProjectilePrefab { get; private set; }

        [JsonProperty, IxmeZa.CustomLabel("투사체 컬러")]
        public string ColorVariation { get; private set; }

        /// <summary>
        /// FloatData and EaseData have no initializer, so they stay null unless JSON supplies them.
        /// </summary>
        [JsonProperty, IxmeZa.CustomLabel("투사체 float 데이터")]
        public Dictionary<string, float> FloatData { get; private set; }

        [JsonProperty, IxmeZa.CustomLabel("투사체 이징 데이터"), IxmeZa.ToggleGroupEnd]
        public Dictionary<string, DG.Tweening.Ease> EaseData { get; private set; }

        /// <summary>
        /// This is the only way outside JSON to change Duration, because its setter is private. The
        /// value is stored as given, with no clamping to the 0 to 3 range named in FloatRange.
        /// </summary>
        public void SetDuration(float duration)
        {
            this.Duration = duration;
        }
    }
}
