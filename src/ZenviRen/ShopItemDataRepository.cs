/*
 * Turns the shop item table into lookup objects. Json.NET fills each ShopItemRawData row, and
 * ShopItemDataRepository reads the "Data/ShopItemData" resource keyed by item name, wrapping each
 * row in a ShopItemData. That wrapper replaces missing dates with open bounds and gathers the four
 * numbered product columns into one list. ShopItemData then answers questions about that list,
 * such as which product has a given type and whether any is of type Money or Cash, and about
 * whether ToyProductId is set.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace ZenviRen
{
    /// <summary>
    /// With MemberSerialization.Fields Json.NET writes the fields directly, readonly ones included.
    /// Nullable columns left out of a row stay null, which ShopItemData reads as an open date or an
    /// unused product slot.
    /// </summary>
    [JsonObject(MemberSerialization.Fields)]
    public class ShopItemRawData
    {
        public readonly string Name;
        public readonly string DisplayNameKey;
        public readonly string DescriptionKey;
        public readonly string SubTextKey;
        public readonly string Prerequisite;
        public readonly int DisplayOrder;
        public readonly string ShopName;
        public readonly string ShopPriceType;
        public readonly int? ShopPrice;
        public readonly Protocol.SellingType SellingType;
        public readonly int Count;
        public readonly string ToyProductId;
        public readonly ProductType ProductType1;
        public readonly string ProductName1;
        public readonly int ProductCount1;
        public readonly string ProductImage1;
        public readonly ProductType? ProductType2;
        public readonly string ProductName2;
        public readonly int? ProductCount2;
        public readonly string ProductImage2;
        public readonly ProductType? ProductType3;
        public readonly string ProductName3;
        public readonly int? ProductCount3;
        public readonly string ProductImage3;
        public readonly ProductType? ProductType4;
        public readonly string ProductName4;
        public readonly int? ProductCount4;
        public readonly string ProductImage4;
        public readonly string JapanProbability;
        public readonly DateTime? StartDate;
        public readonly DateTime? EndDate;
        public readonly int BonusItemCount;
    }

    /// <summary>
    /// Only ShopPriceType, ShopPrice and ToyLocalPrice can change after construction; every other
    /// member is fixed from the raw row.
    /// </summary>
    public class ShopItemData
    {
        public readonly string Name;
        public readonly string DisplayNameKey;
        public readonly string DescriptionKey;
        public readonly DateTime StartDate;
        public readonly DateTime EndDate;
        public readonly int BonusItemCount;
        public readonly string SubTextKey;
        public readonly string Prerequisite;
        public readonly int DisplayOrder;
        public readonly string ShopName;
        public string ShopPriceType { get; set; }
        public int? ShopPrice { get; set; }
        public readonly Protocol.SellingType SellingType;
        public readonly int Count;
        public readonly string ToyProductId;
        public readonly List<ProductData> ProductDatas;
        public string ToyLocalPrice { get; set; }
        public readonly string JapanProbability;

        /// <summary>
        /// Built from one table row. A missing start or end date leaves the item on sale from the
        /// earliest or until the latest time; of the product slots 2 to 4 only the filled ones are
        /// kept, after the required slot 1.
        /// </summary>
        public ShopItemData(ShopItemRawData raw)
        {
            Name = raw.Name;
            DisplayNameKey = raw.DisplayNameKey;
            DescriptionKey = raw.DescriptionKey;
            StartDate = raw.StartDate ?? DateTime.MinValue;
            EndDate = raw.EndDate ?? DateTime.MaxValue;
            BonusItemCount = raw.BonusItemCount;
            SubTextKey = raw.SubTextKey;
            Prerequisite = raw.Prerequisite;
            DisplayOrder = raw.DisplayOrder;
            ShopName = raw.ShopName;
            ShopPriceType = raw.ShopPriceType;
            ShopPrice = raw.ShopPrice;
            SellingType = raw.SellingType;
            Count = raw.Count;
            ToyProductId = raw.ToyProductId;
            JapanProbability = raw.JapanProbability;
            // A filled extra slot with no count gets a count of 1; for example, ProductType3 set
            // with ProductCount3 null adds a third product with count 1.
            ProductDatas = new List<ProductData> { new ProductData(raw.ProductType1, raw.ProductName1, raw.ProductCount1, raw.ProductImage1) };
            if (raw.ProductType2.HasValue)
                ProductDatas.Add(new ProductData(raw.ProductType2.Value, raw.ProductName2, raw.ProductCount2 ?? 1, raw.ProductImage2));
            if (raw.ProductType3.HasValue)
                ProductDatas.Add(new ProductData(raw.ProductType3.Value, raw.ProductName3, raw.ProductCount3 ?? 1, raw.ProductImage3));
            if (raw.ProductType4.HasValue)
                ProductDatas.Add(new ProductData(raw.ProductType4.Value, raw.ProductName4, raw.ProductCount4 ?? 1, raw.ProductImage4));
        }

        /// <summary>
        /// The constructor always adds slot 1, so First finds an element unless the list has been
        /// emptied since.
        /// </summary>
        public ProductData GetFirst()
        {
            return ProductDatas.First();
        }

        /// <summary>
        /// Searches in slot order and returns the first product of that type, or the default value
        /// when none matches.
        /// </summary>
        public ProductData GetProductData(ProductType type)
        {
            return ProductDatas.FirstOrDefault(x => x.Type == type);
        }

        /// <summary>
        /// Stops at the first product of type Money or Cash; for products [slot 1 of another type,
        /// slot 2 Cash] it returns true on the second. It returns false only when no product has
        /// either type.
        /// </summary>
        public bool FundSettlementLaw()
        {
            bool moneyType = false;
            foreach (var data in this.ProductDatas)
            {
                switch (data.Type)
                {
                    case ProductType.Money:
                    case ProductType.Cash:
                        moneyType = true;
                        return moneyType;

                    default:
                        break;
                }
            }
            return moneyType;
        }

        /// <summary>
        /// True exactly when Melvezo.StringExtMethod.IsNullOrEmpty returns false for ToyProductId.
        /// </summary>
        public bool SpecifiedCommercialLaw()
        {
            return !Melvezo.StringExtMethod.IsNullOrEmpty(this.ToyProductId);
        }
    }
}

namespace ZenviRen.Data
{
    public class ShopItemDataRepository
    {
        private Dictionary<string, ShopItemData> data;

        public Dictionary<string, ShopItemData> Data
        {
            get { return data; }
            private set { data = value; }
        }

        /// <summary>
        /// Reads the shop item table (rows keyed by item name). A missing table leaves no items.
        /// </summary>
        public ShopItemDataRepository()
        {
            // Created before loading so Data is an empty dictionary rather than null when the load
            // returns null.
            Data = new Dictionary<string, ShopItemData>();
            var rows = IxmeZa.BundleResources.LoadEncodedJson<Dictionary<string, ShopItemRawData>>(@"Data/ShopItemData");
            if (rows == null)
                return;

            // Items are stored under the table's key, not under the row's Name field, so Get must
            // be given that key.
            foreach (var row in rows)
                Data.Add(row.Key, new ShopItemData(row.Value));
        }

        /// <summary>
        /// Unlike the Find methods of the other repositories, an unknown name also logs a Unity
        /// warning before returning null.
        /// </summary>
        public ShopItemData Get(string shopItemName)
        {
            ShopItemData data;
            if (!Data.TryGetValue(shopItemName, out data))
            {
                Debug.LogWarning("Failed to GetShopItemData()");
                return null;
            }
            return data;
        }
    }
}
