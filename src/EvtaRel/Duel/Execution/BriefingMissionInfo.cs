using Newtonsoft.Json;

namespace EvtaRel.Duel.Execution
{
    /// <summary>
    /// 戦況情報の演出
    /// </summary>
    internal class BriefingMissionInfo : ExecutionBase
    {
        #region フィールド

        /// <summary>
        /// 戦況情報テキスト
        /// </summary>
        [JsonProperty]
        public readonly string briefingText;

        /// <summary>
        /// 戦況情報テキストキー
        /// </summary>
        [JsonProperty]
        public readonly string briefingTextKey;

        /// <summary>
        /// ミッション開始時の戦況情報か
        /// </summary>
        [JsonProperty]
        public readonly bool isStart;

        #endregion フィールド
    }
}
