/*
 * Moves every card ID from one player's used zone into that player's library, then empties the
 * used zone. Execute finds the player by the stored number and enqueues the IDs in the order the
 * used zone lists them. An empty used zone leaves the library unchanged and the clear does
 * nothing.
 */
using Newtonsoft.Json;
using System.Runtime.CompilerServices;

namespace EvtaRel.Duel.Execution
{
    /// <summary>
    /// プレイヤーの捨て札を山札に加える演出
    /// </summary>
    internal class AddCardToLibraryFromUsedZone : ExecutionBase
    {
        #region フィールド

        /// <summary>
        /// プレイヤー番号
        /// </summary>
        [JsonProperty]
        private readonly PlayerNo playerNo;

        #endregion フィールド

        #region コンストラクタ

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="playerNo">プレイヤー番号</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [JsonConstructor]
        public AddCardToLibraryFromUsedZone(PlayerNo playerNo)
        {
            this.playerNo = playerNo;
        }

        #endregion コンストラクタ

        #region メソッド

        /// <summary>
        /// 演出の実行
        /// </summary>
        /// <param name="duel">デュエル</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Execute(Duel duel)
        {
            var player = duel.GetPlayer(this.playerNo);
            var usedSet = player.GetUsedZone();
            var library = player.GetLibrary();
            foreach (var cardId in usedSet.CardIdList)
            {
                library.Enqueue(cardId);
            }
            // Clearing comes only after the loop, so the list is not changed while it is being
            // enumerated. Without this call the same IDs would remain in both zones.
            usedSet.Clear();
        }

        #endregion メソッド
    }
}
