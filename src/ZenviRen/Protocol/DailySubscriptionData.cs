/*
 * Defines a daily subscription reward keyed by SubscriptionKey and spanning Days. It has one
 * product with a required count and a Last product whose count is nullable. The constructor copies
 * each parameter into the field of the same name and is the only way to build one.
 */
using EvtaRel;

namespace ZenviRen.Protocol
{
    public class DailySubscriptionData
    {
        public string SubscriptionKey;
        public int Days;
        public ProductType ProductType;
        public string ProductName;
        public int ProductCount;
        public ProductType LastProductType;
        public string LastProductName;
        public int? LastProductCount;


        public DailySubscriptionData(string SubscriptionKey, int Days, ProductType ProductType, string ProductName, int ProductCount, ProductType LastProductType,
            string LastProductName, int? LastProductCount)
        {
            this.SubscriptionKey = SubscriptionKey;
            this.Days = Days;
            this.ProductType = ProductType;
            this.ProductName = ProductName;
            this.ProductCount = ProductCount;
            this.LastProductType = LastProductType;
            this.LastProductName = LastProductName;
            this.LastProductCount = LastProductCount;
        }
    }
}
