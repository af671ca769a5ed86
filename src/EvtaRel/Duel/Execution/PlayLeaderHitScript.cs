/*
 * Carries the player number for a leader hit. With no Execute override, what running it does comes
 * from ExecutionBase.
 */
using Newtonsoft.Json;
using System.Runtime.CompilerServices;

namespace EvtaRel.Duel.Execution
{
    /// <summary>
    /// 指揮官被弾演出
    /// </summary>
    internal class PlayLeaderHitScript : ExecutionBase
    {
        #region フィールド

        /// <summary>
        /// プレイヤー番号
        /// </summary>
        [JsonProperty]
        public readonly PlayerNo PlayerNo;

        #endregion フィールド

        #region コンストラクタ

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="playerNo">プレイヤー番号</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public PlayLeaderHitScript(PlayerNo playerNo)
        {
            // The player number is stored unchecked, and this constructor has no JsonConstructor
            // attribute.
            this.PlayerNo = playerNo;
        }

        #endregion コンストラクタ
    }
}
