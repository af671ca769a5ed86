/*
 * Describes one shop as read from JSON; JsonProperty lets Json.NET fill the private setters, so
 * other code can only read its slot count and refresh settings.
 */
using Newtonsoft.Json;

namespace ZenviRen
{
    public class ShopData
    {
        [JsonProperty]
        public string Name { get; private set; }
        [JsonProperty]
        public int SlotCount { get; private set; }
        [JsonProperty]
        public string RefreshMoneyType { get; private set; }
        [JsonProperty]
        public string RefreshPrice { get; private set; }
        [JsonProperty]
        public int RefreshMaxCount { get; private set; }
    }
}
