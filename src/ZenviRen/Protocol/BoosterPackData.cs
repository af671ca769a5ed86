/*
 * Describes one booster pack as flat settings. Count comes first. Then each of star ranks 1 to 4
 * and leaders has a Ratio and a Bundle value, and stars 3 and 4 also have pickup ratios and pickup
 * lists. Next come a leader guarantee, a rarity guarantee, a leader pool, and up to two named card
 * pools with optional ratios. Pools and pickup lists are single strings here, while
 * BoosterPackPoolData holds CardData lists under matching names.
 */
using EvtaRel;
using Newtonsoft.Json;

namespace ZenviRen.Protocol
{
    public class BoosterPackData
    {
        public string Name;
        public string DisplayName;
        public int Count;
        public int Star1Ratio;
        public int Star1Bundle;
        public int Star2Ratio;
        public int Star2Bundle;
        public int Star3Ratio;
        public int Star3Bundle;
        public int Star3PickupRatio;
        public string Star3PickupList;
        public int Star4Ratio;
        public int Star4Bundle;
        public int Star4PickupRatio;
        public string Star4PickupList;
        public int LeaderRatio;
        public int LeaderBundle;
        public int LeaderGuarantee;
        public CardRarity RarityGuarantee;
        public string LeaderPool;
        public CardPoolType CardPoolType;
        public string CardPool1;
        /// <summary>
        /// This is nullable, unlike every star and leader ratio, so a pack can leave a pool's ratio
        /// unset. CardPool2Ratio follows the same pattern.
        /// </summary>
        public int? CardPool1Ratio;
        public string CardPool2;
        public int? CardPool2Ratio;


        /// <summary>
        /// Takes all 25 fields as parameters and copies each into the field of the same name. Many
        /// neighbouring parameters are int, so passing Star2Bundle where Star2Ratio belongs, for
        /// example, still compiles; named arguments keep each value tied to its field.
        /// </summary>
        public BoosterPackData(string Name, string DisplayName, int Count, int Star1Ratio, int Star1Bundle, int Star2Ratio, int Star2Bundle, int Star3Ratio, int Star3Bundle,
            int Star3PickupRatio, string Star3PickupList, int Star4Ratio, int Star4Bundle, int Star4PickupRatio, string Star4PickupList, int LeaderRatio, int LeaderBundle,
            int LeaderGuarantee, CardRarity RarityGuarantee, string LeaderPool, CardPoolType CardPoolType, string CardPool1, int? CardPool1Ratio, string CardPool2, int? CardPool2Ratio)
        {
            this.Name = Name;
            this.DisplayName = DisplayName;
            this.Count = Count;
            this.Star1Ratio = Star1Ratio;
            this.Star1Bundle = Star1Bundle;
            this.Star2Ratio = Star2Ratio;
            this.Star2Bundle = Star2Bundle;
            this.Star3Ratio = Star3Ratio;
            this.Star3Bundle = Star3Bundle;
            this.Star3PickupRatio = Star3PickupRatio;
            this.Star3PickupList = Star3PickupList;
            this.Star4Ratio = Star4Ratio;
            this.Star4Bundle = Star4Bundle;
            this.Star4PickupRatio = Star4PickupRatio;
            this.Star4PickupList = Star4PickupList;
            this.LeaderRatio = LeaderRatio;
            this.LeaderBundle = LeaderBundle;
            this.LeaderGuarantee = LeaderGuarantee;
            this.RarityGuarantee = RarityGuarantee;
            this.LeaderPool = LeaderPool;
            this.CardPoolType = CardPoolType;
            this.CardPool1 = CardPool1;
            this.CardPool1Ratio = CardPool1Ratio;
            this.CardPool2 = CardPool2;
            this.CardPool2Ratio = CardPool2Ratio;
        }
    }
}
