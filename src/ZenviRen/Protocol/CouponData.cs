/*
 * Describes coupons in two shapes. CouponRawData is a flat row with two product slots, each with a
 * nullable count, plus integer gold and gem amounts. CouponData keeps only the name and a
 * ProductData list, with no separate gold or gem fields.
 */
using EvtaRel;
using System.Collections.Generic;

namespace ZenviRen.Protocol
{
    public class CouponRawData
    {
        public string Name;
        public ProductType ProductType1;
        public string ProductName1;
        /// <summary>
        /// This is nullable, unlike ProductCount1 in CumulativeLoginRewardData and
        /// LevelUpSubscriptionRawData, so even a coupon's first product slot can lack a count.
        /// </summary>
        public int? ProductCount1;
        public ProductType ProductType2;
        public string ProductName2;
        public int? ProductCount2;
        public int RewardGold;
        public int RewardGem;


        public CouponRawData(string Name, ProductType ProductType1, string ProductName1, int? ProductCount1, ProductType ProductType2, string ProductName2,
            int? ProductCount2, int RewardGold, int RewardGem)
        {
            this.Name = Name;
            this.ProductType1 = ProductType1;
            this.ProductName1 = ProductName1;
            this.ProductCount1 = ProductCount1;
            this.ProductType2 = ProductType2;
            this.ProductName2 = ProductName2;
            this.ProductCount2 = ProductCount2;
            this.RewardGold = RewardGold;
            this.RewardGem = RewardGem;
        }
    }


    public class CouponData
    {
        public string Name;
        public List<ProductData> ProductData;


        public CouponData(string Name, List<ProductData> ProductData)
        {
            this.Name = Name;
            this.ProductData = ProductData;
        }
    }
}
