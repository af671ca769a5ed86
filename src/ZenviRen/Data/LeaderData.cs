#region namespace

using Newtonsoft.Json;
using UnityEngine;
using Vector2 = UnityEngine.Vector2;

#endregion

namespace ZenviRen.Data
{
    /// <summary>
    /// Leader record filled by Newtonsoft.Json; [JsonProperty] on each property lets the
    /// deserializer set the private setters, which no other shown code writes.
    /// </summary>
    public class LeaderData
    {
        [JsonProperty]
        public int id { get; private set; }
        [JsonProperty]
        public string Name { get; protected set; }
        [JsonProperty]
        public string DescKey { get; private set; }
        [JsonProperty]
        public string Desc { get; private set; }
        [JsonProperty]
        public bool Playable { get; private set; }
        [JsonProperty]
        public bool GetLeader { get; private set; }
        [JsonProperty]
        public bool AIPracticeLeader { get; private set; }
        [JsonProperty]
        public int DefaultHp { get; private set; }
        [JsonProperty]
        public string MsgKey { get; private set; }
        [JsonProperty]
        public string Msg { get; private set; }
        [JsonProperty]
        public string LeaderValue1 { get; private set; }
        [JsonProperty]
        public string LeaderValue2 { get; private set; }
        [JsonProperty]
        public string LeaderValue3 { get; private set; }
        [JsonProperty]
        public bool LeaderSkillUsable { get; private set; }

        /// <summary>
        /// Parameterless constructor marked [JsonConstructor] so Json.NET builds an empty instance
        /// and then assigns every property from the data.
        /// </summary>
        [JsonConstructor]
        public LeaderData()
        {
            
        }
    }
}
