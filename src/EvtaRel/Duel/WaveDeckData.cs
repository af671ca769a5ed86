/*
 * Defines plain JSON data shapes. WaveDeckData names a card along with its level, target slots,
 * recruit option and notice value, and RecruitOption holds the optional overrides the recruit
 * actions read.
 */
using System.Collections.Generic;
using EvtaRel.Data;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using UnityEngine;

namespace EvtaRel.Duel
{
    public class WaveDeckData
    {
        [JsonProperty]
        public string Name { get; set; }

        [JsonProperty]
        public int Level { get; set; }

        [JsonProperty(ItemConverterType = typeof(StringEnumConverter))]
        public List<SlotEnum> SlotList;

        [JsonProperty]
        public RecruitOption Option;

        [JsonProperty]
        public int Notice { get; set; }
    }

    public class RecruitOption
    {
        /// <summary>
        /// A null Hp or BaseAtk leaves that stat unchanged when recruiting.
        /// </summary>
        public int? Hp { get; set; }

        public int? BaseAtk { get; set; }

        public string Tag { get; set; }

        public bool IsQuickRecruit { get; set; }

        public WaveOrder WaveOrder { get; set; }

        /// <summary>
        /// The flags are serialized as enum names, not numbers, and each one is set on the
        /// recruited character.
        /// </summary>
        [JsonProperty(ItemConverterType = typeof(StringEnumConverter))]
        public List<CharacterFlag> FlagList { get; set; }
    }
}
