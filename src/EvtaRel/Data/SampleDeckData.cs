/*
 * Holds one sample deck's name, display text, initial-deck flag, leader card and card names, and
 * converts implicitly to DeckInfo. The conversion builds one CardInfo per entry in Cards, in
 * order.
 */
using System.Collections.Generic;

namespace EvtaRel.Data
{
    /// <summary>
    /// サンプルデッキ情報
    /// </summary>
    public class SampleDeckData
    {
        public string Name { get; private set; }

        public string DisplayNameKey { get; private set; }

        public string DisplayName { get; private set; }

        public bool InitialDeck { get; private set; }

        public string LeaderCard { get; private set; }

        public IEnumerable<string> Cards { get; private set; }

        public SampleDeckData(string name, string displayNameKey, string displayName, bool initialDeck, string leaderCard, IEnumerable<string> cards)
        {
            Name = name;
            DisplayNameKey = displayNameKey;
            DisplayName = displayName;
            LeaderCard = leaderCard;
            InitialDeck = initialDeck;
            // The sequence is kept as passed, so a lazily built sequence is enumerated again at
            // every conversion.
            Cards = cards;
        }

        /// <summary>
        /// DeckInfoへ型変換
        /// </summary>
        /// <param name="deck"></param>
        public static implicit operator DeckInfo(SampleDeckData deck)
        {
            // A missing sample deck (null) stays null, so callers can test the DeckInfo for null.
            if (deck == null) return null;
            var cards = new List<CardInfo>();

            foreach (var card in deck.Cards)
            {
                // Each name gets its own CardInfo with 1, so {"A","A"} yields two separate
                // entries.
                cards.Add(new CardInfo(card, 1));
            }

            // The display name is passed to DeckInfo; Name and DisplayNameKey are not used here.
            return new DeckInfo(deck.DisplayName, deck.LeaderCard, cards);
        }
    }
}
