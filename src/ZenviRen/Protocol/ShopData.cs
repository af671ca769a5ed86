/*
 * Shop settings with a name, slot count, refresh money type, a list of refresh prices and a
 * maximum refresh count.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace ZenviRen.Protocol
{
    public class ShopData
    {
        /// <summary>
        /// Keeps the RefreshPrice list reference as passed; its length is not tied to
        /// RefreshMaxCount here.
        /// </summary>
        public ShopData(string Name, int SlotCount, EvtaRel.MoneyType RefreshMoneyType, List<int> RefreshPrice, int RefreshMaxCount)
        {
            this.Name = Name;
            this.SlotCount = SlotCount;
            this.RefreshMoneyType = RefreshMoneyType;
            this.RefreshPrice = RefreshPrice;
            this.RefreshMaxCount = RefreshMaxCount;
        }
        public string Name;
        public int SlotCount;
        public EvtaRel.MoneyType RefreshMoneyType;
        public List<int> RefreshPrice;
        public int RefreshMaxCount;
    }
}
