/*
 * Holds a character's shared presentation settings: appearance, melee motion, ranged motion and
 * hit reaction. When deserialized, any section missing from the JSON (passed as null) is copied
 * from the Common section of the presentation record named "Default", so all four properties are
 * non-null after construction unless that record's own section is null.
 */
using EvtaRel.Data;
using IxmeZa;
using JetBrains.Annotations;
using Newtonsoft.Json;
using UnityEngine;

namespace ZenviRen.Data
{
    public class CharacterCommon
    {
        [JsonConstructor]
        public CharacterCommon(bool useDefault, CharacterAppear appear, MeleeData meleeData,
            RangeCommonData rangeCommonData, CharacterHitData hit)
        {
            UseDefault = useDefault;

            // Each null argument triggers its own repository lookup, so up to four lookups per
            // construction; a non-null argument is kept as given.
            Appear = appear ?? GetDefault().Common.Appear;
            MeleeData = meleeData ?? GetDefault().Common.MeleeData;
            RangeCommonData = rangeCommonData ?? GetDefault().Common.RangeCommonData;
            Hit = hit ?? GetDefault().Common.Hit;
        }

        /// <summary>
        /// Opens a toggle group with ToggleActive.WhenFalse that spans every property through Hit.
        /// </summary>
        [CustomLabel("Default값 사용")]
        [ToggleGroupBegin(ToggleActive.WhenFalse)]
        public bool UseDefault { get; private set; }

        [LineHeader("캐릭터 등장")]
        public CharacterAppear Appear { get; private set; }

        [LineHeader("케릭터 공통 근접공격 모션")]
        public MeleeData MeleeData { get; private set; }

        [LineHeader("케릭터 공통 원거리 공격 모션")]
        public RangeCommonData RangeCommonData { get; private set; }

        [ToggleGroupEnd]
        [LineHeader("피격")]
        public CharacterHitData Hit { get; private set; }

        private CardPresentationData GetDefault()
        {
            return DB.CardDataRepository.GetCardPresentationData("Default");
        }
    }
}
