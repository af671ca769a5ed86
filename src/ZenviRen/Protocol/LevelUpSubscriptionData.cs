/*
 * Describes level-up subscription rewards in two shapes. LevelUpSubscriptionRawData is one flat
 * row per level with a key, a first product with a required count, and a second product whose
 * count is nullable. LevelUpSubscriptionData holds only a dictionary from level to a ProductData
 * list, with no Name or SubscriptionKey.
 */
using EvtaRel;
using System.Collections.Generic;

namespace ZenviRen.Protocol
{
    public class LevelUpSubscriptionRawData
    {
        public string Name;
        public string SubscriptionKey;
        public int Level;
        public ProductType ProductType1;
        public string ProductName1;
        public int ProductCount1;
        public ProductType ProductType2;
        public string ProductName2;
        public int? ProductCount2;


        public LevelUpSubscriptionRawData(string Name, string SubscriptionKey, int Level, ProductType ProductType1, string ProductName1, int ProductCount1,
            ProductType ProductType2, string ProductName2, int? ProductCount2)
        {
            this.Name = Name;
            this.SubscriptionKey = SubscriptionKey;
            this.Level = Level;
            this.ProductType1 = ProductType1;
            this.ProductName1 = ProductName1;
            this.ProductCount1 = ProductCount1;
            this.ProductType2 = ProductType2;
            this.ProductName2 = ProductName2;
            this.ProductCount2 = ProductCount2;
        }
    }


    public class LevelUpSubscriptionData
    {
        /// <summary>
        /// The dictionary is keyed by level as an int. Each level maps to exactly one list, so all
        /// products for the same level share that list.
        /// </summary>
        public Dictionary<int, List<ProductData>> Rewards;


        public LevelUpSubscriptionData(Dictionary<int, List<ProductData>> Rewards)
        {
            this.Rewards = Rewards;
        }
    }
}
