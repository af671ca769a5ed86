/*
 * Data shapes for advanced arena tiers and win-streak penalties, plus a repository that loads both
 * tables from encoded JSON when it is constructed. A null load result is replaced by an empty
 * dictionary, so lookups never touch a null table. The list getters return newly built lists in
 * key or index order. The single lookups log an error and return null for a missing key, while the
 * Contains methods let callers check a key without logging.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using ZenviRen.UI;
using Melvezo;
namespace ZenviRen.Data
{
    /// <summary>
    /// Field serialization lets Json.NET set these readonly public fields directly from the JSON.
    /// </summary>
    [JsonObject(MemberSerialization.Fields)]
    public class AdvancedArenaTierData : IScrollItemData
    {
        public readonly string Name;

        public readonly string Category;

        /// <summary>
        /// Sort key for GetAllTierData; lookups use the dictionary's string key, not this value.
        /// </summary>
        public readonly int Index;

        public readonly string DisplayName;

        public readonly string Icon;

        public readonly int ScoreMinRange;

        public readonly int ScoreMaxRange;

        public readonly int WinScore;
        
        public readonly int LoseScore;

        public readonly int ResetScore;

        public readonly string SeasonRewardName;
    }

    /// <summary>
    /// Rows are keyed by an integer in the repository, and GetAllPenaltyData orders them by that
    /// key.
    /// </summary>
    [JsonObject(MemberSerialization.Fields)]
    public class AdvancedArenaPaneltyData
    {
        public readonly int MyLeaderHp;

        public readonly int OpponentResource;

        public readonly int OpponentATKHP;

        public readonly int OpponentCard;

        public readonly int OpponentCardUpgrade;

        public readonly int WinningStreakBonus;
    }

    public class AdvancedArenaDataRepository
    {
        private readonly string tierDataPath;
        private readonly string penaltyWiningStreakDataPath;

        private readonly Dictionary<string, AdvancedArenaTierData> tierData;
        private readonly Dictionary<int, AdvancedArenaPaneltyData> penaltyWiningStreakData;

        public AdvancedArenaDataRepository()
        {
            tierDataPath = "Data/AdvancedArenaTierData";
            penaltyWiningStreakDataPath = "Data/AdvancedArenaPenaltyWiningStreakData";
            // The ?? fallback leaves an empty table if the load yields null, so later lookups only
            // miss and never throw on a null dictionary.
            tierData = IxmeZa.BundleResources.LoadEncodedJson<Dictionary<string, AdvancedArenaTierData>>(tierDataPath)
                ?? new Dictionary<string, AdvancedArenaTierData>();
            penaltyWiningStreakData = IxmeZa.BundleResources.LoadEncodedJson<Dictionary<int, AdvancedArenaPaneltyData>>(penaltyWiningStreakDataPath)
                ?? new Dictionary<int, AdvancedArenaPaneltyData>();
        }

        public List<AdvancedArenaTierData> GetAllTierData()
        {
            // Sorts by Index rather than by key: tiers with Index 2, 0 and 1 come back as 0, 1 and
            // 2, in a new list on each call.
            return tierData.Values.OrderBy(x => x.Index).ToList();
        }

        /// <summary>
        /// A missing key is logged as an error and gives null; use ContainsTierData to check a key
        /// without logging.
        /// </summary>
        public AdvancedArenaTierData GetTierData(string key)
        {
            if(!tierData.ContainsKey(key))
            {
                Trace.Error("GetTierData is Failed");
                return null;
            }

            return tierData[key];
        }

        public bool ContainsTierData(string key)
        {
            return tierData.ContainsKey(key);
        }

        public List<AdvancedArenaPaneltyData> GetAllPenaltyData()
        {
            // Orders by the dictionary's integer key, so keys 3, 1 and 2 return the rows for 1, 2
            // and 3.
            return penaltyWiningStreakData.OrderBy(x => x.Key).Select(x => x.Value).ToList();
        }

        public AdvancedArenaPaneltyData GetPenaltyData(int key)
        {
            if (!penaltyWiningStreakData.ContainsKey(key))
            {
                Trace.Error("GetPenaltyData is Failed");
                return null;
            }

            return penaltyWiningStreakData[key];
        }

        public bool ContainsPenaltyData(int key)
        {
            return penaltyWiningStreakData.ContainsKey(key);
        }

    }
}
