/*
 * Clears one flag on one player. Execute looks the player up by number and calls ResetFlag with
 * the stored flag. Both values are private readonly and are set only by the constructor.
 */
using Melvezo;
using Newtonsoft.Json;
using System.Runtime.CompilerServices;

namespace EvtaRel.Duel.Execution
{
    /// <summary>
    /// プレイヤーのフラグリセット
    /// </summary>
    internal class ResetPlayerFlag : ExecutionBase
    {
        #region フィールド

        /// <summary>
        /// プレイヤー番号
        /// </summary>
        [JsonProperty]
        private readonly PlayerNo playerNo;

        /// <summary>
        /// プレイヤーフラグ
        /// </summary>
        [JsonProperty]
        private readonly PlayerFlag playerFlag;
        /// <summary>
        /// The target player and the flag are fixed at construction and cannot change afterwards.
        /// </summary>
        public ResetPlayerFlag(PlayerNo playerNo, PlayerFlag playerFlag) { this.playerNo = playerNo; this.playerFlag = playerFlag; }

        #endregion フィールド

        #region メソッド

        /// <summary>
        /// 演出の実行
        /// </summary>
        /// <param name="duel">デュエル</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Execute(Duel duel)
        {
            var player = duel.GetPlayer(this.playerNo);
            // Only the given flag is passed on; this method touches no other player flag.
            player.ResetFlag(this.playerFlag);
        }

        #endregion メソッド
    }
}
