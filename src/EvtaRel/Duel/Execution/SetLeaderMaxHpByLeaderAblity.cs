using Newtonsoft.Json;

namespace EvtaRel.Duel.Execution
{
    /// <summary>
    /// リーダーの上限HPの設定
    /// リーダーのHPの増減も実行する
    /// </summary>
    public class SetLeaderMaxHpByLeaderAblity : ExecutionBase
    {
        /// <summary>
        /// プレイヤー番号
        /// </summary>
        [JsonProperty]
        public readonly PlayerNo PlayerNo;

        /// <summary>
        /// HP最終適用結果
        /// </summary>
        [JsonProperty]
        public readonly int ResultHp;

        /// <summary>
        /// 確認用のリーダー名
        /// </summary>
        [JsonProperty]
        public readonly string LeaderName;

        /// <summary>
        /// MaxHPの加算値
        /// </summary>
        /// <remarks> 
        /// ResultHpは計算結果としての設定状態の上限HPの値
        /// </remarks> 
        [JsonProperty]
        public readonly int AdditionalHp;

        /// <summary>
        /// リーダー上限HP値を上げる設定を実行する
        /// </summary>
        public override void Execute(Duel duel)
        {
            // Only ResultHp is applied; LeaderName and AdditionalHp are carried but not read, and
            // current HP is set to the new maximum.
            Player player = duel.GetPlayer(PlayerNo);
            // 上限HPと合わせてリーダーの現在HPの値も変える
            player.MaxHp = ResultHp;
            player.HP = ResultHp;
        }
    }
}
