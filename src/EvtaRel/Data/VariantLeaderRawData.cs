using Newtonsoft.Json;

namespace EvtaRel.Data
{
    /// <summary>
    /// バリエーションリーダー生データ
    /// </summary>
    public class VariantLeaderRawData
    {
        /// <summary>
        /// リーダー名
        /// </summary>
        [JsonProperty]
        public string Name { get; private set; }

        /// <summary>
        /// 変化前リーダー
        /// </summary>
        [JsonProperty]
        public string OriginalLeader { get; private set; }
    }
}
