/*
 * Holds one PvP tier row as read by Newtonsoft.Json, which matches the JsonProperty-marked fields
 * by name; any field the JSON omits keeps its default: null for the strings and 0 for the numbers.
 */
using UnityEngine;
using Newtonsoft.Json;

namespace ZenviRen.Data
{
	public class PVPTierData
	{
        [JsonProperty]
        public string Name          = null;

        [JsonProperty]
        public string Category      = null;

        /// <summary>
        /// Index has no initializer, but as an int field it still starts at 0 when the JSON leaves
        /// it out.
        /// </summary>
        [JsonProperty]
        public int    Index;
        
        [JsonProperty]
        public string DisplayName   = null;

        [JsonProperty]
        public string DisplayNameKey = null;

        [JsonProperty]
        public string Icon          = null;

        [JsonProperty]
        public string Image         = null;

        [JsonProperty]
        public string BattlefieldBackground         = null;

        [JsonProperty]
        public int    Trophy        = 0;    

        [JsonProperty]
        public int    LoseScore     = 0;

        [JsonProperty]
        public int    StreakBonus   = 0;

        /// <summary>
        /// The three reward fields hold names only, and nothing in this class resolves them to
        /// reward data.
        /// </summary>
        [JsonProperty]
        public string WinRewardName    = null;

        [JsonProperty]
        public string LoseRewardName   = null;

        [JsonProperty]
        public string PromoteRewardName   = null;


    }
}
