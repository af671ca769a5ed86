/*
 * Describes shop items in two shapes. ShopItemRawData is a flat row holding selling rules, level
 * bounds, an IAP product id with an optional price, and a shop price. It also holds four product
 * slots, optional DateTime bounds, and DisplayDayOfMonth and ExcludeCountry as single strings.
 * ShopItemData keeps the selling fields but uses Timestamp bounds, turns DisplayDayOfMonth into a
 * List<int> and ExcludeCountry into a List<string>, makes ShopPrice a nullable int, and gathers
 * the four product slots into one ProductData list.
 */
using Newtonsoft.Json;
using EvtaRel;
using SilvervineServerEngine;
using System;
using System.Collections.Generic;

namespace ZenviRen.Protocol
{
    public class ShopItemRawData
    {
        public string Name;
        public string ShopName;
        public SellingType SellingType;
        public int SellingPeriod;
        public int Count;
        public int BonusItemCount;
        public int FreeCoolTime;
        public string Prerequisite;
        public string ExcludeCountry;
        public int UserLevelMin;
        public int UserLevelMax;
        public string ToyProductId;
        /// <summary>
        /// This is decimal rather than double, so a base-10 price such as 0.99 keeps its exact
        /// value; null means no IAP price is set.
        /// </summary>
        public decimal? IAPPrice;
        public MoneyType ShopPriceType;
        /// <summary>
        /// This is a plain int here but int? in ShopItemData, so the raw row always carries a
        /// number while the other form can leave the price unset.
        /// </summary>
        public int ShopPrice;
        public ProductType ProductType1;
        public string ProductName1;
        /// <summary>
        /// ProductCount1 is the only non-nullable count; slots 2 to 4 use int? so that their counts
        /// can be left empty.
        /// </summary>
        public int ProductCount1;
        public ProductType ProductType2;
        public string ProductName2;
        public int? ProductCount2;
        public ProductType ProductType3;
        public string ProductName3;
        public int? ProductCount3;
        public ProductType ProductType4;
        public string ProductName4;
        public int? ProductCount4;
        public DateTime? StartDate;
        public DateTime? EndDate;
        public string DisplayDayOfMonth;


        /// <summary>
        /// Takes all 30 fields as parameters in declared order and copies each into the field of
        /// the same name. Eight parameters are plain int, several of them adjacent, so passing
        /// UserLevelMax before UserLevelMin compiles and stores swapped bounds; named arguments
        /// keep each value tied to its field.
        /// </summary>
        public ShopItemRawData(string Name, string ShopName, SellingType SellingType, int SellingPeriod, int Count, int BonusItemCount, int FreeCoolTime, string Prerequisite, string ExcludeCountry, int UserLevelMin, int UserLevelMax, string ToyProductId,
            decimal? IAPPrice, MoneyType ShopPriceType, int ShopPrice, ProductType ProductType1, string ProductName1, int ProductCount1, ProductType ProductType2, string ProductName2, int? ProductCount2, ProductType ProductType3, string ProductName3, int? ProductCount3,
            ProductType ProductType4, string ProductName4, int? ProductCount4, DateTime? StartDate, DateTime? EndDate, string DisplayDayOfMonth)
        {
            this.Name = Name;
            this.ShopName = ShopName;
            this.SellingType = SellingType;
            this.SellingPeriod = SellingPeriod;
            this.Count = Count;
            this.BonusItemCount = BonusItemCount;
            this.FreeCoolTime = FreeCoolTime;
            this.Prerequisite = Prerequisite;
            this.ExcludeCountry = ExcludeCountry;
            this.UserLevelMin = UserLevelMin;
            this.UserLevelMax = UserLevelMax;
            this.ToyProductId = ToyProductId;
            this.IAPPrice = IAPPrice;
            this.ShopPriceType = ShopPriceType;
            this.ShopPrice = ShopPrice;
            this.ProductType1 = ProductType1;
            this.ProductName1 = ProductName1;
            this.ProductCount1 = ProductCount1;
            this.ProductType2 = ProductType2;
            this.ProductName2 = ProductName2;
            this.ProductCount2 = ProductCount2;
            this.ProductType3 = ProductType3;
            this.ProductName3 = ProductName3;
            this.ProductCount3 = ProductCount3;
            this.ProductType4 = ProductType4;
            this.ProductName4 = ProductName4;
            this.ProductCount4 = ProductCount4;
            this.StartDate = StartDate;
            this.EndDate = EndDate;
            this.DisplayDayOfMonth = DisplayDayOfMonth;
        }
    }


    public class ShopItemData
    {
        public string Name;
        public string ShopName;
        public SellingType SellingType;
        public int SellingPeriod;
        /// <summary>
        /// This is a non-nullable Timestamp, while the raw StartDate and EndDate are DateTime?, so
        /// an item with no raw date still needs a concrete value here.
        /// </summary>
        public Timestamp StartDate;
        public Timestamp EndDate;
        public List<int> DisplayDayOfMonth;
        public string Prerequisite;
        public List<string> ExcludeCountry;
        public int Count;
        public int BonusItemCount;
        public int FreeCoolTime;
        public int UserLevelMin;
        public int UserLevelMax;
        public MoneyType ShopPriceType;
        /// <summary>
        /// This is nullable here, unlike the raw ShopPrice, so an item can carry no shop price at
        /// all.
        /// </summary>
        public int? ShopPrice;
        public string ToyProductId;
        public decimal? IAPPrice;
        /// <summary>
        /// This list stands in for the raw row's four ProductType, ProductName and ProductCount
        /// triples, and as a list it is not capped at four products.
        /// </summary>
        public List<ProductData> ProductData;


        /// <summary>
        /// Takes 19 parameters in this class's field order, which differs from the raw constructor.
        /// Dates come fifth and sixth, Count follows ExcludeCountry, and ToyProductId and IAPPrice
        /// come after the shop price instead of before it, so copying arguments in raw-row order
        /// would misplace values.
        /// </summary>
        public ShopItemData(string Name, string ShopName, SellingType SellingType, int SellingPeriod, Timestamp StartDate, Timestamp EndDate, List<int> DisplayDayOfMonth, string Prerequisite, List<string> ExcludeCountry, int Count,
            int BonusItemCount, int FreeCoolTime, int UserLevelMin, int UserLevelMax, MoneyType ShopPriceType, int? ShopPrice, string ToyProductId, decimal? IAPPrice, List<ProductData> ProductData)
        {
            this.Name = Name;
            this.ShopName = ShopName;
            this.SellingType = SellingType;
            this.SellingPeriod = SellingPeriod;
            this.StartDate = StartDate;
            this.EndDate = EndDate;
            this.DisplayDayOfMonth = DisplayDayOfMonth;
            this.Prerequisite = Prerequisite;
            this.ExcludeCountry = ExcludeCountry;
            this.Count = Count;
            this.BonusItemCount = BonusItemCount;
            this.FreeCoolTime = FreeCoolTime;
            this.UserLevelMin = UserLevelMin;
            this.UserLevelMax = UserLevelMax;
            this.ShopPriceType = ShopPriceType;
            this.ShopPrice = ShopPrice;
            this.ToyProductId = ToyProductId;
            this.IAPPrice = IAPPrice;
            this.ProductData = ProductData;
        }
    }
}
