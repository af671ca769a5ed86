/*
 * Places a character on a battlefield slot from a card ID. Execute looks up the card description
 * in the duel. For a non-token card it takes the card out of the owner's library if the card is
 * there, and otherwise out of the hand, setting IsOnHand. It then raises the card's recruit count
 * and builds a Character from the description, its card data and the enhance table. Finally it
 * recruits that Character into SlotEnum.
 */
using Newtonsoft.Json;
using System.Runtime.CompilerServices;
using EvtaRel.Data;

namespace EvtaRel.Duel.Execution
{
    /// <summary>
    /// 役割昇格演出
    /// </summary>
    public class RecruitCharacterScript : ExecutionBase
    {
        #region フィールド

        /// <summary>
        /// 昇格先のスロット
        /// </summary>
        [JsonProperty]
        public readonly SlotEnum SlotEnum;

        /// <summary>
        /// 昇格するキャラのカードID
        /// </summary>
        [JsonProperty]
        public readonly int CardId;

        /// <summary>
        /// クイック昇格かどうか
        /// </summary>
        [JsonProperty]
        public readonly bool IsQuickRecruit;

        /// <summary>
        /// ウェイブ進行順補正
        /// </summary>
        [JsonProperty]
        public readonly WaveOrder WaveOrder;

        /// <summary>
        /// 手札から出したか
        /// </summary>
        [JsonProperty]
        public bool IsOnHand;
        /// <summary>
        /// Only the slot and the card ID are required. The other three parameters default to false,
        /// the default WaveOrder and false.
        /// </summary>
        public RecruitCharacterScript(SlotEnum slotEnum, int cardId, bool isQuickRecruit = false, WaveOrder waveOrder = default, bool isOnHand = false) { this.SlotEnum = slotEnum; this.CardId = cardId; this.IsQuickRecruit = isQuickRecruit; this.WaveOrder = waveOrder; this.IsOnHand = isOnHand; }

        #endregion フィールド

        #region メソッド

        /// <summary>
        /// 演出の実行
        /// </summary>
        /// <param name="duel">デュエル</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Execute(Duel duel)
        {
            // The result is used without a null check, so CardId must name a card the duel knows.
            var cardDesc = duel.FindCardDesc(this.CardId);

            if (!cardDesc.IsToken)
            {
                //トークンは山札・手札から除去しない
                var player = duel.GetPlayer(cardDesc.Owner);
                // The owner recorded on the card picks the player, not the side that triggers the
                // recruit.
                var library = player.GetLibrary();

                // The library is checked first. A card found there is taken from the library even
                // if IsOnHand was passed in as true.
                if (library.FindCardById(cardDesc.CardId) != null)
                {
                    //山札から場に出したのなら山札除去
                    library.RemoveCard(cardDesc.CardId);
                }
                else
                {
                    //手札に出したのなら手札除去
                    var hand = player.GetHand();
                    // This branch is reached for any non-token card that is not in the library.
                    // What happens if the hand lacks the card is decided by the hand's RemoveCard.
                    hand.RemoveCard(cardDesc.CardId);
                    // Execute writes IsOnHand back onto this object. For tokens and for library
                    // cards it keeps the value given to the constructor.
                    this.IsOnHand = true;
                }
            }
            // This line sits outside the token check, so tokens are counted too. Two recruits of
            // the same card add 2 to its count.
            cardDesc.RecruitCount++;

            var cardData = duel.CardFactory.GetCardData(cardDesc);
            // A new Character is built on every run, so a card recruited again gets a fresh
            // instance with the current enhance table.
            var character = new Character(cardDesc, cardData, duel.CardEnhanceTable.EnhanceTable);
            var battleField = duel.Battlefield;
            battleField.RecruitCharacter(this.SlotEnum, character);
        }

        #endregion メソッド
    }
}
