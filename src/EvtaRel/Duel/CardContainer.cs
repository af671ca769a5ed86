/*
 * Keeps a zone of cards as an ordered list of ids and resolves each id to a CardDesc on demand,
 * first through the Deck and then through the shared token list. Lookups, removal and GetCardList
 * go through FindCardById, so an id resolves only while it is in the list and one of those two
 * sources knows it. Adds and inserts store ids with no checks, so duplicates are allowed.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace EvtaRel.Duel
{
    public abstract class CardContainer
    {
        [JsonProperty]
        public List<int> CardIdList
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get;
            [MethodImpl(MethodImplOptions.NoInlining)]
            private set;
        }

        [JsonIgnore]
        public int Count
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return CardIdList.Count;
            }
        }

        [JsonIgnore]
        public int this[int index]
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return CardIdList[index];
            }
        }

        [JsonProperty]
        public Deck Deck
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get;
            [MethodImpl(MethodImplOptions.NoInlining)]
            private set;
        }

        /// <summary>
        /// With IsReference, Json.NET writes this list once and refers to it by $ref elsewhere, so
        /// containers that share one list instance still share it after deserialization.
        /// </summary>
        [JsonProperty(IsReference = true)]
        public List<CardDesc> TokenCardList
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get;
            [MethodImpl(MethodImplOptions.NoInlining)]
            private set;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected CardContainer(Deck deck, List<CardDesc> tokenCardList)
        {
            // Starts empty; the deck and token list are held by reference.
            CardIdList = new List<int>();
            this.Deck = deck;
            this.TokenCardList = tokenCardList;
        }

        /// <summary>
        /// Returns the first id in list order whose deck or token card has the name, or null; for
        /// each id the deck card is checked before tokens.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public CardDesc FindCardByName(string cardName)
        {
            foreach (var cardId in CardIdList)
            {
                var card = Deck.FindCardById(cardId);
                if (card != null && card.Name == cardName)
                {
                    return card;
                }
                var tokenCard = TokenCardList.FirstOrDefault(token => token.CardId == cardId);
                if (tokenCard != null && tokenCard.Name == cardName)
                {
                    return tokenCard;
                }
            }

            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public CardDesc FindCardById(int targetCardId)
        {
            // An id outside this container yields null even when the deck knows it.
            if (CardIdList.Contains(targetCardId))
            {
                var card = Deck.FindCardById(targetCardId);
                if (card != null)
                {
                    return card;
                }
                var tokenCard = TokenCardList.FirstOrDefault(token => token.CardId == targetCardId);
                if (tokenCard != null)
                {
                    return tokenCard;
                }
            }

            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Insert(int index, CardDesc card)
        {
            CardIdList.Insert(index, card.CardId);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddCard(CardDesc card)
        {
            AddCard(card.CardId);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddCard(int cardId)
        {
            CardIdList.Add(cardId);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void RemoveCard(CardDesc card)
        {
            RemoveCard(card.CardId);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void RemoveCard(int cardId)
        {
            // An id that does not resolve is left in the list.
            var card = FindCardById(cardId);
            if (card == null)
            {
                return;
            }
            // The resolved card is marked not visible before its id leaves the list.
            card.IsVisible = false;

            // Scans from the end so only the last copy of a duplicated id goes: for [5, 7, 5],
            // RemoveCard(5) leaves [5, 7].
            for (int i = this.Count - 1; i >= 0; --i)
            {
                if (CardIdList[i] == cardId)
                {
                    CardIdList.RemoveAt(i);
                    return;
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Clear()
        {
            CardIdList.Clear();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddRange(List<CardDesc> cardList)
        {
            foreach (var card in cardList)
            {
                CardIdList.Add(card.CardId);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public List<CardDesc> GetCardList()
        {
            // Unresolvable ids are dropped, so the result can be shorter than Count.
            return CardIdList.Select(FindCardById).Where(card => card != null).ToList();
        }
    }
}
