/*
 * Holds one mail reward as a product type, product name and count, plus a subclass adding a
 * RandomName string.
 */
using System;
using static ZenviRen.Data.DB;
using Newtonsoft.Json;

namespace ZenviRen.UI
{
    [Serializable]
    public class MailRewardData
    {
        
        public string ProductType;
        public string ProductName;
        public int Count;
    }

    public class MailCardRewardData : MailRewardData
    {
		public string RandomName { get; set; }
    }
}
