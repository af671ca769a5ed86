/*
 * Builds a leader record that copies every field of an existing leader and then replaces its name,
 * keeping the source's name in the serialized OriginalLeader property.
 */
#region namespace

using Newtonsoft.Json;
using UnityEngine;
using Vector2 = UnityEngine.Vector2;

#endregion

namespace ZenviRen.Data
{
    public class VariantLeaderData : LeaderData
    {
        /// <summary>
        /// 원래 리더의 데이터를 이름만 바꿔 쓴다.
        /// </summary>
        public VariantLeaderData(string name, LeaderData originalLeaderData) : base(originalLeaderData)
        {
            Name = name;
            // Reads the source object's Name rather than this.Name, so the rename on the line
            // above does not affect it.
            OriginalLeader = originalLeaderData.Name;
        }

        [JsonProperty]
        public string OriginalLeader { get; private set; }
    }
}
