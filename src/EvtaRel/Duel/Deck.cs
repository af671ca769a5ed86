/*
 * Holds one player's ordered list of CardDesc objects, built from DeckInfo card names through the
 * duel's card factory, copied from another deck, or restored from JSON. Lookups scan the list in
 * order and return the first match or null. SetDeck and ChangeCardInfo replace the contents as a
 * whole.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EvtaRel;
using EvtaRel.Data;
using Newtonsoft.Json;

namespace EvtaRel.Duel
{
    public class Deck
    {
        public static readonly int MaxCardCount = 12;

        /// <summary>
        /// Keeps the passed list object itself as Cards, so the caller's list and the deck stay
        /// linked.
        /// </summary>
        [JsonConstructor]
        public Deck(List<CardDesc> cards) => Cards = cards;
        public Deck() => Cards = new List<CardDesc>();
        public Deck(Deck deck) => Cards = CopyCollection.Clone<CardDesc>(deck.GetCards()) as List<CardDesc>;
        /// <summary>
        /// The deck's cards get ids from startId on in list order (InstantiateDeck starts Player2 after Player1's cards, so ids stay unique).
        /// </summary>
        public Deck(Duel duel, DeckInfo deckInfo, PlayerNo playerNo, int startId) : this() => ChangeCardInfo(duel, playerNo, deckInfo.Cards, startId);

        /// <summary>
        /// IsReference makes Json.NET write the list with reference ids, so a list referenced more
        /// than once in the serialized data is restored as one object.
        /// </summary>
        [JsonProperty(IsReference = true)]
        public List<CardDesc> Cards { get; private set; }

        public List<CardDesc> GetCards() => Cards;
        public bool HasCardId(int cardId) => Cards.Any(card => card.CardId == cardId);

        public CardDesc FindCardById(int cardId)
        {
            foreach (CardDesc card in Cards)
            {
                if (card.CardId == cardId)
                {
                    return card;
                }
            }

            return null;
        }
        
        public CardDesc FindCard(string cardName) => Cards.Find(card => card.Name == cardName);

        public void AddCardDebug(CardDesc card) => Cards.Add(card);
        public void ForeachDeck(Action<CardDesc> action)
        {
            foreach (CardDesc cardDesc in Cards)
            {
                action(cardDesc);
            }
        }
        
        public void SetDeck(Deck inputDeck)
        {
            Cards.Clear();
            // Copies the entries one by one, so both decks then hold the same CardDesc objects in
            // separate lists.
            foreach (CardDesc cardDesc in inputDeck.Cards)
            {
                Cards.Add(cardDesc);
            }
        }

        public Deck Clone()
        {
            Deck clone = new Deck(this);
            return clone;
        }

        public void ChangeCardInfo(Duel duel, PlayerNo playerNo, List<CardInfo> cardInfos, int startId)
        {
            // A new list replaces Cards instead of clearing it, so code still holding the old list
            // keeps the old cards. With startId 5 and three entries, the ids are 5, 6 and 7; cost
            // comes from the factory data and level from the info.
            Cards = new List<CardDesc>();
            foreach (CardInfo cardInfo in cardInfos)
            {
                var cardData = duel.CardFactory.GetCardData(cardInfo.CardName);
                var card = new CardDesc(cardInfo.CardName, startId, cardInfo.Level, playerNo, cardData.cost, false, false, false);
                this.Cards.Add(card);
                startId++;
            }
        }
    }
}
