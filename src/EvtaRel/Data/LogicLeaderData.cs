using Newtonsoft.Json;

namespace EvtaRel.Data
{
    /// <summary>
    /// リーダー情報
    /// </summary>
    public class LogicLeaderData
    {
        /// <summary>
        /// リーダー名
        /// </summary>
        [JsonProperty]
        public string Name { get; private set; }

        /// <summary>
        /// リーダー値1
        /// </summary>
        [JsonProperty]
        public string LeaderValue1 { get; private set; }

        /// <summary>
        /// リーダー値2
        /// </summary>
        [JsonProperty]
        public string LeaderValue2 { get; private set; }

        /// <summary>
        /// リーダー値3
        /// </summary>
        [JsonProperty]
        public string LeaderValue3 { get; private set; }

        /// <summary>
        /// リーダースキル使用可能か
        /// </summary>
        [JsonProperty]
        public bool LeaderSkillUsable { get; private set; }
    }
}
