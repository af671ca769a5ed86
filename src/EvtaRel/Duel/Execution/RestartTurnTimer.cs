/*
 * Carries a player number and a remaining time for restarting that player's turn timer. Execute is
 * empty, so the duel is not changed and both values only travel with the object.
 */
using Newtonsoft.Json;
using System.Runtime.CompilerServices;

namespace EvtaRel.Duel.Execution
{
    /// <summary>
    /// ターンタイマー再開
    /// </summary>
    public class RestartTurnTimer : ExecutionBase
    {
        #region フィールド

        /// <summary>
        /// プレイヤー番号
        /// </summary>
        [JsonProperty]
        public readonly PlayerNo PlayerNo;

        /// <summary>
        /// 制限時間
        /// </summary>
        [JsonProperty]
        public readonly float TimeLeft;
        /// <summary>
        /// TimeLeft is not range-checked, so zero or negative values are stored as they are.
        /// </summary>
        public RestartTurnTimer(PlayerNo playerNo, float timeLeft) { this.PlayerNo = playerNo; this.TimeLeft = timeLeft; }

        #endregion フィールド

        #region メソッド

        /// <summary>
        /// 演出の実行
        /// </summary>
        /// <param name="duel">デュエル</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Execute(Duel duel)
        {
            //特に何もしない
        }

        #endregion メソッド
    }
}
