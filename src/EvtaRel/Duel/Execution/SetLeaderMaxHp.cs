/*
 * Sets both a player's maximum HP and current HP to ResultHp. ResultHp is the final value, not an
 * amount to add: a leader at 12 of 20 given ResultHp 25 ends at 25 of 25, and one given 15 ends at
 * 15 of 15.
 */
using Newtonsoft.Json;

namespace EvtaRel.Duel.Execution
{
    /// <summary>
    /// リーダーの上限HPの設定
    /// リーダーのHPの増減も実行する
    /// </summary>
    public class SetLeaderMaxHp : ExecutionBase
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
        public SetLeaderMaxHp(PlayerNo playerNo, int resultHp) { this.PlayerNo = playerNo; this.ResultHp = resultHp; }

        /// <summary>
        /// リーダー上限HP値を上げる設定を実行する
        /// </summary>
        public override void Execute(Duel duel)
        {
            Player player = duel.GetPlayer(PlayerNo);
            // 上限HPと合わせてリーダーの現在HPの値も変える
            player.MaxHp = ResultHp;
            player.HP = ResultHp;
        }
    }
}
