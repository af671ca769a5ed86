/*
 * Holds one advanced arena deck, with a leader, its card names, a score and a level. The
 * constructor is the only way to build one, because declaring it removes the parameterless
 * default.
 */
using System.Collections.Generic;
using EvtaRel;
using Newtonsoft.Json;

namespace ZenviRen.Protocol
{
    public class AdvancedArenaDeckData
    {
        public string Name;
        public string DisplayName;
        public LeaderName LeaderName;
        public List<CardName> CardNames;
        public int Score;
        public int Level;


        public AdvancedArenaDeckData(string Name, string DisplayName, LeaderName LeaderName, List<CardName> CardNames, int Score, int Level)
        {
            this.Name = Name;
            this.DisplayName = DisplayName;
            this.LeaderName = LeaderName;
            this.CardNames = CardNames;
            this.Score = Score;
            this.Level = Level;
        }
    }
}
