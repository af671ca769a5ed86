/*
 * Loads the shop table from the bundled encoded JSON resource "Data/ShopData" when constructed,
 * keyed by shop name, and looks up one shop by name.
 */
using System.Collections.Generic;

namespace ZenviRen.Data
{
    public class ShopDataRepository
    {

        private Dictionary<string, ShopData> data;

        public Dictionary<string, ShopData> Data
        {
            get { return data; }
            private set { data = value; }
        }

        public ShopDataRepository()
        {
            Initialize();
        }

        public void Initialize()
        {
            Data = IxmeZa.BundleResources.LoadEncodedJson<Dictionary<string, ShopData>>(@"Data/ShopData");
        }

        /// <summary>
        /// A name absent from the table gives null instead of an exception.
        /// </summary>
        public ShopData Find(string name)
        {
            ShopData shopData;
            if (Data.TryGetValue(name, out shopData))
            {
                return shopData;
            }
            return null;
        }
    }
}
