/*
 * Adds one card description to a player's deck. Execute gets the player by number and passes the
 * stored card to the deck's AddCardDebug.
 */
using Newtonsoft.Json;
using System.Runtime.CompilerServices;
using EvtaRel.Data;

namespace EvtaRel.Duel.Execution
{
    /// <summary>
    /// カードをデッキに登録する演出
    /// </summary>
    internal class RegisterCardToDeckScript : ExecutionBase
    {
        #region フィールド

        /// <summary>
        /// プレイヤーナンバー
        /// </summary>
        [JsonProperty]
        private readonly PlayerNo playerNo;

        /// <summary>
        /// カード情報
        /// </summary>
        [JsonProperty]
        private readonly CardDesc card;
        /// <summary>
        /// Both fields are private readonly and are set only here. The CardDesc reference is
        /// stored, not cloned.
        /// </summary>
        public RegisterCardToDeckScript(PlayerNo playerNo, CardDesc card) { this.playerNo = playerNo; this.card = card; }

        #endregion フィールド

        #region メソッド

        /// <summary>
        /// 演出の実行
        /// </summary>
        /// <param name="duel">デュエル</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Execute(Duel duel)
        {
            var player = duel.GetPlayer(playerNo);

            var deck = player.GetDeck();
            // The card goes into the deck, not into the library or the hand. Whether a null card
            // or a duplicate is accepted is decided by AddCardDebug.
            deck.AddCardDebug(this.card);
        }

        #endregion メソッド
    }
}
