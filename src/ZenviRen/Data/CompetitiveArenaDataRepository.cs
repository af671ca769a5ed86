/*
 * Loads arena entries once, in the constructor, from an encoded JSON resource keyed by string. It
 * serves lookups by key or by Index, and returns an Index-sorted list.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace ZenviRen.Data
{
    /// <summary>
    /// Fields mode maps the public readonly fields, so entries are filled only by deserialization.
    /// </summary>
    [JsonObject(MemberSerialization.Fields)]
    public class CompetitiveArenaData
    {
        public readonly string Name;
        public readonly string Category;
        public readonly int Index;
        public readonly string DisplayName;

        public readonly string Icon;
        public readonly int RangeMin;
        public readonly int RangeMax;

        public readonly int WinBasicscore;
        public readonly int LoseBasicScore;
        public readonly int SeasonResetScore;

        public readonly string PromoteRewardName;
        public readonly string SeasonRewardName;
    }

    public class CompetitiveArenaDataRepository
    {
        private readonly string dataPath;
        private readonly Dictionary<string, CompetitiveArenaData> data;

        public CompetitiveArenaDataRepository()
        {
            dataPath = "Data/CompetitiveArenaData";
            // A null load becomes an empty dictionary, so lookups return null and GetAllValues
            // returns an empty list.
            data = IxmeZa.BundleResources.LoadEncodedJson<Dictionary<string, CompetitiveArenaData>>(dataPath)
                ?? new Dictionary<string, CompetitiveArenaData>();
        }

        /// <summary>
        /// Scans a copied value list and returns the first entry whose Index matches, or null.
        /// </summary>
        public CompetitiveArenaData Find(int index)
            => data.Values.ToList().Find(competitiveArenaData => competitiveArenaData.Index == index);

        /// <summary>
        /// Matches the JSON object key, not the Name field; a miss returns null.
        /// </summary>
        public CompetitiveArenaData Find(string name)
        {
            var competitiveArenaData = null as CompetitiveArenaData;
            data.TryGetValue(name, out competitiveArenaData);
            return competitiveArenaData;
        }

        public List<CompetitiveArenaData> GetAllValues() => data.Values.OrderBy(x => x.Index).ToList();
    }
}
