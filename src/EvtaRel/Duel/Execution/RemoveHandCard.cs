/*
 * Discards a list of cards from one player's hand. Each id is resolved to its CardDesc through the
 * duel and then looked up in the hand by that card's id. Only cards actually in the hand are
 * removed, with their replaced and visible flags cleared and the player's DiscardCard flag set.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using UnityEngine;

namespace EvtaRel.Duel.Execution
{
    class RemoveHandCard : ExecutionBase
    {
        [JsonProperty]
        public readonly PlayerNo PlayerNo;

        [JsonProperty]
        public readonly List<int> CardIdList;

        [MethodImpl(MethodImplOptions.NoInlining)]
        [JsonConstructor]
        public RemoveHandCard(PlayerNo playerNo,
            List<int> cardIdList)
        {
            this.PlayerNo = playerNo;
            this.CardIdList = cardIdList;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Execute(Duel duel)
        {
            Player operationPlayer = duel.GetPlayer(this.PlayerNo);
            Hand hand = operationPlayer.GetHand();
            
            // All ids are resolved into a list before any removal. For example, with ids 5 and 7
            // where only 7 is in hand, only card 7 is removed and the flag is set once.
            List<CardDesc> deleteHandCardList = this.CardIdList
                .Select(duel.FindCardDesc)
                .ToList();
            foreach (CardDesc deleteHandCard in deleteHandCardList)
            {
                int cardId = deleteHandCard.CardId;
                CardDesc card = hand.FindCardById(cardId);
                if (card != null)
                {
                    // The flag is set for each removed card, so it ends up set when at least one
                    // card leaves the hand and is untouched when none does.
                    operationPlayer.SetFlag(PlayerFlag.DiscardCard);
                    card.IsReplaced = false;
                    card.IsVisible = false;
                    hand.RemoveCard(card);
                }
            }
        }
    }
}
