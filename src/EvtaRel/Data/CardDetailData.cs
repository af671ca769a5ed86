using Newtonsoft.Json;

namespace EvtaRel.Data
{
    /// <summary>
    /// カード詳細情報
    /// </summary>
    public class CardDetailData
    {
        /// <summary>
        /// フィニッシュワードテキスト出力キー
        /// </summary>
        [JsonProperty]
        public string finishWordKey { get; private set; }

        /// <summary>
        /// サマリーテキスト出力キー
        /// </summary>
        [JsonProperty]
        public string summaryKey { get; private set; }

        /// <summary>
        /// サイトテキスト出力キー
        /// </summary>
        [JsonProperty]
        public string siteKey { get; private set; }

        /// <summary>
        /// パワーテキスト出力キー
        /// </summary>
        [JsonProperty]
        public string powersKey { get; private set; }

        /// <summary>
        /// 関係仲間一覧
        /// </summary>
        [JsonProperty]
        public string RelationAllies { get; private set; }

        /// <summary>
        /// 関係敵一覧
        /// </summary>
        [JsonProperty]
        public string RelationFoes { get; private set; }

        /// <summary>
        /// 関係アクション
        /// </summary>
        [JsonProperty]
        public string RelationActions { get; private set; }

        /// <summary>
        /// 関係登場人物
        /// </summary>
        [JsonProperty]
        public string RelationCharacters { get; private set; }
    }
}
