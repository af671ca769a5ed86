// Stands in for the publisher's ads-tracking SDK (com.nexon.mpub.NXAds): plain; keeps what it is told, sends nothing.
using System.Collections.Generic;

namespace com.nexon.mpub
{
    public class NXAds
    {
        public static readonly NXAds instance = new NXAds();

        public string UserId { get; private set; }
        public readonly List<string> Tracked = new List<string>();

        public void setUserId(string userId) => UserId = userId;
        public void trackingEvent(string eventName) => Tracked.Add(eventName);
        public void trackingPurchase(string productId, double price, string currencyCode) => Tracked.Add("purchase:" + productId + ":" + price + ":" + currencyCode);
    }
}
