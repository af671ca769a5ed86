/*
 * Defines the reward for one login-count day: a first product with a required count, and a second
 * product whose count is nullable. The constructor is the only way to build one.
 */
using EvtaRel;

namespace ZenviRen.Protocol
{
    public class CumulativeLoginRewardData
    {
        public int Day;
        public ProductType ProductType1;
        public string ProductName1;
        public int ProductCount1;
        public ProductType ProductType2;
        public string ProductName2;
        /// <summary>
        /// This is the only nullable count here; ProductCount1 is a plain int and always holds a
        /// number.
        /// </summary>
        public int? ProductCount2;


        public CumulativeLoginRewardData(int Day, ProductType ProductType1, string ProductName1, int ProductCount1, ProductType ProductType2, string ProductName2, int? ProductCount2)
        {
            this.Day = Day;
            this.ProductType1 = ProductType1;
            this.ProductName1 = ProductName1;
            this.ProductCount1 = ProductCount1;
            this.ProductType2 = ProductType2;
            this.ProductName2 = ProductName2;
            this.ProductCount2 = ProductCount2;
        }
    }
}
