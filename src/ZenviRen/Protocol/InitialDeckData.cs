/*
 * Describes a named deck with a leader and card names, plus an InitialDeck bool. It has that flag
 * where AdvancedArenaDeckData has Score and Level, and the constructor is the only way to build
 * one.
 */
using EvtaRel;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace ZenviRen.Protocol
{
    public class InitialDeckData
    {
        public string Name;
        public string DisplayName;
        public bool InitialDeck;
        public LeaderName LeaderName;
        public List<CardName> CardNames;


        public InitialDeckData(string Name, string DisplayName, bool InitialDeck, LeaderName LeaderName, List<CardName> CardNames)
        {
            this.Name = Name;
            this.DisplayName = DisplayName;
            this.InitialDeck = InitialDeck;
            this.LeaderName = LeaderName;
            this.CardNames = CardNames;
        }
    }
}
