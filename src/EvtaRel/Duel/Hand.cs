/*
 * A card container with a settable MaxHandAfterDraw limit, default 4, and a Clone that copies its
 * ids and limit into a new container bound to the given deck and token list.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace EvtaRel.Duel
{
    public class Hand : CardContainer
    {
        [JsonProperty]
        public int MaxHandAfterDraw
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Hand(Deck deck, List<CardDesc> tokenCardList) : base(deck, tokenCardList)
        {
            MaxHandAfterDraw = 4;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Hand Clone(Deck deck, List<CardDesc> tokenCardList)
        {
            // The clone gets its own id list, so later changes to either hand leave the other
            // alone; its cards resolve through the deck and tokens passed in.
            Hand hand = new Hand(deck, tokenCardList);
            hand.MaxHandAfterDraw = this.MaxHandAfterDraw;
            Hand result = hand;
            foreach (var cardId in this.CardIdList)
            {
                result.AddCard(cardId);
            }
            return result;
        }
    }
}
