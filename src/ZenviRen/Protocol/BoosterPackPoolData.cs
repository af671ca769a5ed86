/*
 * Holds a booster pack's card pools as CardData lists: two general pools and pickup pools for star
 * ranks 3 and 4. The fallback pool is kept only as a name string. The list fields line up by name
 * with the string pool fields of BoosterPackData.
 */
using System.Collections.Generic;
using EvtaRel;
using Newtonsoft.Json;

namespace ZenviRen.Protocol
{
    public class BoosterPackPoolData
    {
        public string Name;
        public List<CardData> CardPool1;
        public List<CardData> CardPool2;
        public List<CardData> Star3PickupPool;
        public List<CardData> Star4PickupPool;
        public string MyDeckFallbackPool;


        public BoosterPackPoolData(string Name, List<CardData> CardPool1, List<CardData> CardPool2, List<CardData> Star3PickupPool, List<CardData> Star4PickupPool,
            string MyDeckFallbackPool)
        {
            this.Name = Name;
            this.CardPool1 = CardPool1;
            this.CardPool2 = CardPool2;
            this.Star3PickupPool = Star3PickupPool;
            this.Star4PickupPool = Star4PickupPool;
            this.MyDeckFallbackPool = MyDeckFallbackPool;
        }
    }
}
