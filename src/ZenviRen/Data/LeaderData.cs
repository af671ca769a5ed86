/*
 * Holds one leader's record as read by Newtonsoft.Json. Every property carries [JsonProperty], so
 * the serializer can fill it through the private or protected setters, starting from the
 * [JsonConstructor] parameterless constructor. A protected copy constructor copies all fourteen
 * properties from another instance, so a subclass can start from an existing record and then
 * change Name.
 */
#region namespace

using Newtonsoft.Json;
using UnityEngine;
using Vector2 = UnityEngine.Vector2;

#endregion

namespace ZenviRen.Data
{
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

        [JsonConstructor]
        public LeaderData()
        {
            
        }

        /// <summary>
        /// 다른 리더의 데이터를 그대로 옮겨 받는다 (변형 리더용).
        /// </summary>
        protected LeaderData(LeaderData other)
        {
            // A null other throws NullReferenceException here, before any property is set; the
            // string properties end up sharing the source's immutable string instances.
            id = other.id;
            Name = other.Name;
            DescKey = other.DescKey;
            Desc = other.Desc;
            Playable = other.Playable;
            GetLeader = other.GetLeader;
            AIPracticeLeader = other.AIPracticeLeader;
            DefaultHp = other.DefaultHp;
            MsgKey = other.MsgKey;
            Msg = other.Msg;
            LeaderValue1 = other.LeaderValue1;
            LeaderValue2 = other.LeaderValue2;
            LeaderValue3 = other.LeaderValue3;
            LeaderSkillUsable = other.LeaderSkillUsable;
        }
    }
}
