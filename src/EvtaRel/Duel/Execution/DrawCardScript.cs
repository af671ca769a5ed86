/*
 * Moves the listed cards from a player's library into that player's hand. For each ID, Execute
 * looks the card up in the library and skips IDs that are not found. Otherwise it removes the card
 * from the library and then adds its description to the hand. LibraryCount is stored but not read
 * by Execute.
 */
using System.Collections.Generic;
using Melvezo;
using Newtonsoft.Json;
using System.Runtime.CompilerServices;
using EvtaRel.Data;

namespace EvtaRel.Duel.Execution
{
    /// <summary>
    /// ドロー演出
    /// </summary>
    internal class DrawCardScript : ExecutionBase
    {
        #region フィールド

        /// <summary>
        /// プレイヤー番号
        /// </summary>
        [JsonProperty]
        public readonly PlayerNo PlayerNo;

        /// <summary>
        /// カードのリスト
        /// </summary>
        [JsonProperty]
        public readonly List<int> CardIdList;

        /// <summary>
        /// 残り枚数
        /// </summary>
        [JsonProperty]
        public readonly int LibraryCount;

        #endregion フィールド

        #region コンストラクタ

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="playerNo">プレイヤー番号</param>
        /// <param name="cardIdList">カードIDのリスト</param>
        /// <param name="libraryCount">残りカード枚数</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [JsonConstructor]
        public DrawCardScript(PlayerNo playerNo, List<int> cardIdList, int libraryCount)
        {
            this.PlayerNo = playerNo;
            this.CardIdList = cardIdList;
            // The remaining count is kept as given and is not compared against the real library
            // size.
            this.LibraryCount = libraryCount;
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
            var player = duel.GetPlayer(this.PlayerNo);
            var library = player.GetLibrary();

            //手札に加える処理
            foreach (var cardId in this.CardIdList)
            {
                // The lookup comes before the removal so that the description object is still held
                // and can be added to the hand.
                var cardDesc = library.FindCardById(cardId);

                //存在しないカードが渡された場合は無視する
                if (cardDesc == null)
                {
                    continue;
                }

                // If an ID appears twice in the list, its second lookup runs after the first
                // removal. It is then skipped unless the library still holds a card with that ID.
                library.RemoveCard(cardDesc.CardId);
                // Cards reach the hand in the order of CardIdList, not in library order.
                player.AddHandCard(cardDesc);
            }
        }

        #endregion メソッド
    }
}
