/*
 * Flat record of one card's static attributes: name and aliases, rarity, side and type, cost and
 * combat stats, several ban flags and descriptive text fields.
 */
using Newtonsoft.Json;

namespace ZenviRen.Protocol
{
    public class CardData
    {
        public EvtaRel.CardName name;
        public string originalAlias;
        public string currentAlias;
        public string realName;
        public string season;
        public CardRarity rarity;
        public Side side;
        public string alignment;
        public string affiliation;
        public CardType cardType;
        public string species;
        public string costume;
        public bool ready;
        public bool storyOnly;
        public string token;
        public string targetingMode;
        /// <summary>
        /// cost is a 16-bit short, while hp and atk are 32-bit ints.
        /// </summary>
        public short cost;
        public int hp;
        public int atk;
        public bool generateBan;
        public bool systemTradeBan;
        public bool boosterBan;
        public string artist;
        public string progress;
    }
}
