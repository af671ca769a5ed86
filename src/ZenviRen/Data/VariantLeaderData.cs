#region namespace

using Newtonsoft.Json;
using UnityEngine;
using Vector2 = UnityEngine.Vector2;

#endregion

namespace ZenviRen.Data
{
    /// <summary>
    /// Leader record that adds OriginalLeader; all base fields still load from the same JSON
    /// through their [JsonProperty] attributes.
    /// </summary>
    public class VariantLeaderData : LeaderData
    {
        [JsonProperty]
        public string OriginalLeader { get; private set; }
    }
}
