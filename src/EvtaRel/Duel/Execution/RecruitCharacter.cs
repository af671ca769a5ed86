/*
 * Takes a card from its owner's hand and places it on the battlefield as a new Character in the
 * chosen slot. It then records the recruit as the player's last action and in the action log. The
 * card is looked up twice, first duel-wide to learn its owner and then in that owner's hand, and
 * nothing happens unless the card is actually in the hand.
 */
using System.Runtime.CompilerServices;
using Newtonsoft.Json;

namespace EvtaRel.Duel.Execution
{
    class RecruitCharacter : ExecutionBase
    {
        [JsonProperty]
        public readonly SlotEnum SlotEnum;

        [JsonProperty]
        public readonly int CardId;

        /// <summary>
        /// Carried in the serialized record; Execute does not read it.
        /// </summary>
        [JsonProperty]
        public readonly int GetResourceCount;
        public RecruitCharacter(SlotEnum slotEnum, int cardId, int getResourceCount) { this.SlotEnum = slotEnum; this.CardId = cardId; this.GetResourceCount = getResourceCount; }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Execute(Duel duel)
        {
            CardDesc handCard = duel.FindCardDesc(this.CardId);
            Player player = duel.GetPlayer(handCard.Owner);
            Hand hand = player.GetHand();
            CardDesc card = hand.FindCardById(this.CardId);
            // Controller is set to the owner and visibility is cleared before the card leaves the
            // hand. RecruitCount rises by one per recruit, so 0 becomes 1.
            if (card != null)
            {
                card.Controller = handCard.Owner;
                card.IsVisible = false;

                hand.RemoveCard(card);
                card.RecruitCount += 1;

                // The Character is built from the card, its looked-up card data and the duel's
                // enhance table.
                EvtaRel.Data.CardData cardData = duel.CardFactory.GetCardData(card);
                Character character = new Character(card, cardData, duel.CardEnhanceTable.EnhanceTable);
                Battlefield battlefield = duel.Battlefield;
                battlefield.RecruitCharacter(this.SlotEnum, character);

                player.LastUsedAction = new LastUsedAction(LastUsedActionType.Recruit, CardId);

                RecruitActionLog actionLog = new RecruitActionLog(duel.Turn, this.CardId, this.SlotEnum);
                player.ActionLogList.Add(actionLog);
            }
        }
    }
}
