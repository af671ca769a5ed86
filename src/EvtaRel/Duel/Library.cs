/*
 * A card container used as a queue whose front is index 0: Enqueue appends ids at the back, and
 * Peek and Dequeue read the front. The front card is resolved through Duel.FindCardDesc rather
 * than the container's own lookup.
 */
using Melvezo;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace EvtaRel.Duel
{
    public class Library : CardContainer
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Library(Deck deck, List<CardDesc> tokenCardList) : base(deck, tokenCardList)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Enqueue(CardDesc card)
        {
            Enqueue(card.CardId);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Enqueue(int cardId)
        {
            CardIdList.Add(cardId);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public CardDesc Peek(Duel duel)
        {
            // An empty library throws ArgumentOutOfRangeException here, so callers must check
            // Count first.
            var targetId = CardIdList[0];
            return duel.FindCardDesc(targetId);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public CardDesc Dequeue(Duel duel)
        {
            // Reading before RemoveAt makes the returned card the one that was at the front.
            var targetCard = Peek(duel);
            CardIdList.RemoveAt(0);
            return targetCard;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Library Clone(Deck deck, List<CardDesc> tokenCardList)
        {
            var library = new Library(deck, tokenCardList);
            // The copy gets its own id list in the same order.
            library.CardIdList.AddRange(this.CardIdList);
            return library;
        }
    }
}
