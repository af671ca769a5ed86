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
        public CardInfo(string cardName, int level)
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
    }
}
