/*
 * Defines card presentation and rarity data that is read from JSON, and repositories that expose
 * rarity and renewal entries. The JSON constructors replace missing sections with defaults. When
 * no common data is given, the "Default" presentation entry is read from DB.CardDataRepository, so
 * that repository must be able to answer while other entries load. Leader effect paths pick
 * between development and normal prefabs by comparing the "FeatureMatrix" config value with each
 * entry's MaxLevel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EvtaRel;
using EvtaRel.Data;
using IxmeZa;
using JetBrains.Annotations;
using Newtonsoft.Json;
using SilvervineServerEngine;
using UnityEngine;

namespace ZenviRen.Data
{
    public class LeaderPresentationData
    {
        [JsonConstructor]
        public LeaderPresentationData([CanBeNull] bool useDefault,
            [CanBeNull] bool isInDevelopment,
            [CanBeNull] MaxLevel? maxLevel,
            [CanBeNull] string frontEffectInDevelopment,
            [CanBeNull] string rearEffectInDevelopment,
            [CanBeNull] string frontEffect,
            [CanBeNull] string rearEffect,
            [CanBeNull] Dictionary<string, float> effectTiming,
            [CanBeNull] Dictionary<string, TriggerPrefab> effectPrefab)
        {
            UseDefault = useDefault;
            IsInDevelopment = isInDevelopment;
            // A missing limit becomes MaxLevel.Dev, so the development-effect check still has a
            // bound to compare against.
            MaxLevel = maxLevel ?? MaxLevel.Dev;
            FrontEffectInDevelopment = frontEffectInDevelopment;
            RearEffectInDevelopment = rearEffectInDevelopment;
            FrontEffect = frontEffect;
            RearEffect = rearEffect;
            EffectTiming = effectTiming ?? new Dictionary<string, float>();
            EffectPrefab = effectPrefab ?? new Dictionary<string, TriggerPrefab>();
        }

        [JsonProperty][CustomLabel("리더가 아닙니다"), ToggleGroupBegin(ToggleActive.WhenFalse)] public bool UseDefault { get; private set; }

        [JsonProperty][CustomLabel("추가/변경 작업중"), ToggleGroupBegin(ToggleActive.WhenTrue)] public bool IsInDevelopment { get;private set; }

        
        [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        [CustomLabel("동작 상한선")][JsonProperty] public MaxLevel MaxLevel { get; private set; }

        [JsonProperty][ResourcePath(typeof(GameObject), ".prefab")][CustomLabel("개발중인 전면이펙트")] 
        public string FrontEffectInDevelopment { get; private set; }

        [JsonProperty][ResourcePath(typeof(GameObject), ".prefab")][CustomLabel("개발중인 후면이펙트"), ToggleGroupEnd] 
        public string RearEffectInDevelopment { get; private set; }

        [JsonProperty][ResourcePath(typeof(GameObject), ".prefab")] public string FrontEffect { get; private set; }
        
        [JsonProperty][ResourcePath(typeof(GameObject), ".prefab"), ToggleGroupEnd] public string RearEffect { get; private set; }

        /// <summary>
        /// This is filled only through the constructor parameter of the same name, and null becomes
        /// an empty map, so lookups never need a null check.
        /// </summary>
        [LineHeader("이펙트 타이밍")]
        public Dictionary<string, float> EffectTiming { get; private set; }

        [LineHeader("이펙트 프리팹")]
        [ResourcePath(typeof(GameObject), ".prefab")]
        public Dictionary<string, TriggerPrefab> EffectPrefab { get; private set; }


        public string GetFrontEffectPath()
        {
            // The development prefab is used only when the entry is flagged in development and the
            // configured level passes the check below; otherwise the normal FrontEffect path is
            // returned, which may be null.
            return IsCurrentLevelLessThanMaxLevel() && IsInDevelopment ? FrontEffectInDevelopment : FrontEffect;
        }

        public string GetRearEffectPath()
        {
            return IsCurrentLevelLessThanMaxLevel() && IsInDevelopment ? RearEffectInDevelopment : RearEffect;
        }

        /// <summary>
        /// The result is true only when the config value is a defined MaxLevel name or number, its
        /// integer value is above zero, and it is at or below this entry's limit. For example, a
        /// config level of 2 against a limit of 3 gives true, while a level of 0 or an undefined
        /// string gives false.
        /// </summary>
        private bool IsCurrentLevelLessThanMaxLevel()
        {
            var value = Melvezo.GameSystem.Config.Get("FeatureMatrix");
            if (value == null || !Enum.IsDefined(typeof(MaxLevel), value))
            {
                return false;
            }
            var levelValue = (MaxLevel)Enum.Parse(typeof(MaxLevel), value);
            if ((int)levelValue > 0)
            {
                return (int)levelValue <= (int)MaxLevel;
            }

            return false;
        }

        public float TryGetEffectTiming(string key, float defaultValue = 0)
        {
            // A missing key falls back to the caller's default, which is 0 unless one is given.
            return EffectTiming.TryGetValue(key, out var value) ? value : defaultValue;
        }
    }

    public class CombatData
    {
        [LineHeader("캐릭터 공격 연출")]
        [CustomLabel("연출 이름")]
        public string CombatCharacterPresName { get; private set; }

        [LineHeader("리더 공격 연출")]
        [CustomLabel("연출 이름")]
        public string CombatLeaderPresName { get; private set; }
    }

    public class CardPresentationData
    {
        [JsonConstructor]
        public CardPresentationData(
            string name,
            [CanBeNull] CharacterCommon common,
            [CanBeNull] CombatData combatData,
            [CanBeNull] List<Trigger> trigger,
            [CanBeNull] LeaderPresentationData leaderPresentationData)
        {
            // Each missing section is filled here, so Common, CombatData, Trigger and
            // LeaderPresentationData are non-null after JSON construction.
            Common = common ?? GetDefault().Common;
            CombatData = combatData ?? new CombatData();
            Trigger = trigger ?? new List<Trigger>();
            // This fallback has UseDefault and IsInDevelopment both false, MaxLevel.Dev, null
            // effect paths and empty dictionaries.
            LeaderPresentationData = leaderPresentationData ?? new LeaderPresentationData(false, false, null, null, null, null, null, null, null);

            // Name must be assigned before the loop, because the loop copies it into every
            // trigger; with the steps reversed, each trigger would get a null card name.
            Name = name;

            //ex) Odium_Wolf_02 캐릭터중 Odium이 Wolf 캐릭터 연출을 사용해야할 경우 존재 따라서 항상 Trigger의 CardName은 해당 카드데이터 이름으로 덮어씌움
            foreach (var triggerData in Trigger)
                triggerData.CardName = Name;
        }

        [JsonProperty]
        [Visible("")] public string Name { get; set; }

        [Visible("CardType.MeleeCharacterCard")]
        [LineHeader("공통")]
        [Visible("CardType.RangeCharacterCard")]
        public CharacterCommon Common { get; private set; }

        [Visible("CardType.RangeCharacterCard")]
        [LineHeader("공격 연출")]
        [Visible("CardType.MeleeCharacterCard")]
        public CombatData CombatData { get; private set; }

        [LineHeader("트리거 정보")] [VisibleTrigger]
        public List<Trigger> Trigger { get; private set; }

        [Visible("CardType.RangeCharacterCard")]
        [LineHeader("리더 전용 정보")]
        [Visible("CardType.MeleeCharacterCard")]
        [JsonProperty]
        public LeaderPresentationData LeaderPresentationData { get; private set; }


        private CardPresentationData GetDefault()
        {
            return DB.CardDataRepository.GetCardPresentationData("Default");
        }

        /// <summary>
        /// Returns the first trigger of the given type in list order, or null when no trigger has
        /// that type.
        /// </summary>
        public Trigger GetTriggerData(TriggerType type)
        {
            foreach (var trigger in Trigger)
                if (trigger.TriggerType == type)
                    return trigger;

            return null;
        }
        /// <summary>
        /// Recruitment lasts for the appear delay plus the appear duration; for example, a delay of
        /// 0.2 and a duration of 0.8 give 1.0.
        /// </summary>
        public float GetRecruitDuration()
        {
            var appearDelay = Common.Appear.Delay;
            var appearDuration = Common.Appear.Duration;
            return appearDelay + appearDuration;
        }
    }
    
    /// <summary>
    /// Field serialization lets Json.NET set the readonly public fields straight from the data
    /// file.
    /// </summary>
    [JsonObject(MemberSerialization.Fields)]
    public class CardRarityData
    {
        public readonly CardRarity Name;

        public readonly string ParticleName;
        public readonly int ParticleExchange;
        public readonly int RatioOfExtraToParticle;

        public readonly int CardPoint;
    }

    public class CardRarityDataRepository
    {
        public CardRarityDataRepository()
        {
            // The whole rarity table is loaded once, when the repository is constructed, and is
            // keyed by CardRarity.
            Data = IxmeZa.BundleResources.LoadEncodedJson<Dictionary<CardRarity, CardRarityData>>(
                "Data/CardRarityData");
        }

        public Dictionary<CardRarity, CardRarityData> Data { get; private set; }
    }
    
    public class CardRenewalData : CardData
    {
        [JsonProperty] public readonly string RenewalName;
        [JsonProperty] public readonly DateTime DisplayStartTime;
        [JsonProperty] public readonly DateTime StartTime;
        [JsonProperty] public readonly DateTime EndTime;
    }

    public class CardRenewalDataRepository
    {
        private readonly Dictionary<string, CardRenewalData> rawData;

        /// <summary>
        /// Starts empty, so key listing and lookups work before any renewal data is present.
        /// </summary>
        public Dictionary<CardName, CardRenewalData> RenewalCardData { get; private set; } = new Dictionary<CardName, CardRenewalData>();
        public Timestamp DisplayStartTime { get; private set; }
        public Timestamp StartTime { get; private set; }
        public Timestamp EndTime { get; private set; }
        public bool IsOpen { get; private set; }
        public List<CardName> GetAllBeforeCard()
        {
            // Returns a new list of the current keys, so changes the caller makes to it do not
            // touch the dictionary.
            return RenewalCardData.Keys.ToList();
        }

        public CardData GetCardData(string name)
        {
            // The string is converted to a CardName before the lookup. An absent card makes the
            // dictionary indexer throw a KeyNotFoundException instead of returning null.
            return RenewalCardData[EnumImpl<CardName>.FromRawValue(name)];
        }
    }
}
