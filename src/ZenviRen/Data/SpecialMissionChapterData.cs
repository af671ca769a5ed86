/*
 * Holds one special mission chapter as read from JSON: its index and number, the range of mission
 * IDs it spans, display text with localization keys, difficulty, image and its missions.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Collections.Generic;

namespace ZenviRen.Data
{
    public class SpecialMissionChapterData
    {
        public int Index;
        public int ChapterNumber;
        public int MissionIDFrom;
        public int MissionIDTo;
        public string Name;
        public string NameKey;
        public string Desc;
        public string DescKey;
        [JsonProperty(ItemConverterType = typeof(StringEnumConverter))]
        public StageDifficulty Difficulty;
        public string Image;
        public List<SpecialMissionData> Missions;
    }
}
