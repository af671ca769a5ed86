/*
 * Replaces one player's deck setup with a given list of card descriptions. Execute finds the
 * player by number and hands the stored list to SetDeckLevel. Both fields are private readonly and
 * are set only by the constructor, which JSON deserialization also uses.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using System.Runtime.CompilerServices;
using EvtaRel.Data;

namespace EvtaRel.Duel.Execution
{
    /// <summary>
    /// デッキを指定のカード構成に変更
    /// </summary>
    internal class ChangeDeckLevel : ExecutionBase
    {
        #region フィールド

        /// <summary>
        /// プレイヤー番号
        /// </summary>
        [JsonProperty]
        private readonly PlayerNo PlayerNo;

        /// <summary>
        /// デッキ
        /// </summary>
        [JsonProperty]
        private readonly List<CardDesc> Deck;

        #endregion フィールド

        #region コンストラクタ

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="playerNo">プレイヤー番号</param>
        /// <param name="deck">デッキ</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [JsonConstructor]
        public ChangeDeckLevel(PlayerNo playerNo, List<CardDesc> deck)
        {
            this.PlayerNo = playerNo;
            // The list reference is stored as it is passed in, so any later change the caller
            // makes to that list shows through here.
            this.Deck = deck;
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
            // What happens on a null or empty list, and whether the list is copied, is decided by
            // SetDeckLevel.
            player.SetDeckLevel(this.Deck);
        }

        #endregion メソッド
    }
}
