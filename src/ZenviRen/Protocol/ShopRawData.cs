/*
 * Mirrors ShopData's fields but holds RefreshPrice as one string instead of a list.
 */
using Newtonsoft.Json;

namespace ZenviRen.Protocol
{
    public class ShopRawData
    {
        public string Name;
        public int SlotCount;
        public EvtaRel.MoneyType RefreshMoneyType;
        public string RefreshPrice;
        public int RefreshMaxCount;
    }
}
