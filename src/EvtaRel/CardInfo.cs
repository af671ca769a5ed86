using System.Collections.Generic;
using Newtonsoft.Json;

namespace EvtaRel
{
    /// <summary>
    /// A struct, so it is copied on assignment. Editing an element taken from a
    /// List&lt;CardInfo&gt; changes only the copy.
    /// </summary>
    public struct CardInfo
    {
        public string CardName;
        public int Level;

        [JsonConstructor]
        public CardInfo(string cardName, int level = 1)
        {
            CardName = cardName;
            Level = level;
        }
    }

    public class DeckInfo 
    {
        [JsonProperty] public string DeckName { get; private set; }
        [JsonProperty] public string LeaderCard { get; private set; }
        [JsonProperty] public List<CardInfo> Cards { get; private set; }

        /// <summary>
        /// The list is kept by reference, so later changes to the caller's list show up in Cards.
        /// </summary>
        [JsonConstructor]
        public DeckInfo(string deckName, string leaderCard, List<CardInfo> cards)
        {
            DeckName = deckName;
            LeaderCard = leaderCard;
            Cards = cards;
        }

        /// <summary>
        /// A deck written as text in stage data: a DeckInfo JSON object, or card names separated by ',' (each
        /// optionally "Name:Level", level 1 when left out). A null leaderCard keeps the JSON deck's own leader.
        /// </summary>
        public DeckInfo(string deck, string leaderCard)
        {
            var text = deck.Trim();
            if (text.StartsWith("{"))
            {
                var parsed = JsonConvert.DeserializeObject<DeckInfo>(text);
                DeckName = parsed.DeckName; LeaderCard = leaderCard ?? parsed.LeaderCard; Cards = parsed.Cards;
                return;
            }
            DeckName = string.Empty; LeaderCard = leaderCard; Cards = new List<CardInfo>();
            foreach (var entry in text.Split(','))
            {
                var parts = entry.Trim().Split(':');
                if (parts[0].Length > 0) Cards.Add(new CardInfo(parts[0], parts.Length > 1 ? int.Parse(parts[1]) : 1));
            }
        }
    }
}
