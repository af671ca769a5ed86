/*
 * Ranged form of MeleeData: it selects a ProjectileType and keeps one RangeAttack per type.
 * Missing types are resolved through GetData against the range dictionary of the "Default" card
 * presentation data.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using UnityEngine;

namespace ZenviRen.Data
{
    public class RangeCommonData : SelectableDataContainer<ProjectileType, RangeAttack>
    {
        [JsonConstructor]
        public RangeCommonData(string projectileType, Dictionary<string, RangeAttack> rangeCommonDataDictionary)
        {
            // A null or unrecognized projectileType string becomes ProjectileType.Default.
            ProjectileType = TryToParse(projectileType, ProjectileType.Default);
            RangeCommonDataDictionary = TryToParseDictionary(rangeCommonDataDictionary);
        }

        [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter)), IxmeZa.CustomLabel("원거리 캐릭터 타입")]
        public ProjectileType ProjectileType { get; private set; }

        [JsonProperty, IxmeZa.Visible("")]
        public Dictionary<ProjectileType, RangeAttack> RangeCommonDataDictionary { get; private set; }

        [JsonIgnore, LineHeader("현재 원거리 공격 데이터", false, "#B4B4B499", "#ffffff20")]
        public RangeAttack CurrentRangeData
        {
            get
            {
                // Because restore is on, a type missing here gets the fallback RangeAttack object
                // stored into RangeCommonDataDictionary.
                return GetData(ProjectileType, true);
            }
            set
            {
                // Writes directly under the selected type, replacing any existing entry, including
                // one copied in from the fallback.
                RangeCommonDataDictionary[ProjectileType] = value;
            }
        }

        protected override Dictionary<ProjectileType, RangeAttack> GetDictioanry()
        {
            return RangeCommonDataDictionary;
        }

        protected override Dictionary<ProjectileType, RangeAttack> GetDefaultDictioanry()
        {
            var presentationData = DB.CardDataRepository.GetCardPresentationData("Default");
            return presentationData.Common.RangeCommonData.RangeCommonDataDictionary;
        }
    }
}
