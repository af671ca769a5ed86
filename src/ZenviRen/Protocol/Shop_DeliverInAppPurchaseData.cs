/*
 * Arg gathers seven purchase details given at construction, none null-checked: a stamp token,
 * product id, market, currency code and country code as strings, an amount as a long and a
 * currency type as an int; Ret exposes a DocumentPatch.
 */
namespace ZenviRen.Protocol {
    using SilvervineServerEngine;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;

    public class Shop_DeliverInAppPurchaseData {
        public class Arg : IJsonMessage {
            public string stampToken;
            public string productId;
            /// <summary>
            /// Because the amount is a long, values past the int maximum of 2147483647 still fit.
            /// </summary>
            public long realCashMicros;
            public string market;
            public int currencyType;
            public string currencyCode;
            public string countryCode;
            public Arg(string stampToken, string productId, long realCashMicros, string market, int currencyType, string currencyCode, string countryCode)
            {
                this.stampToken = stampToken;
                this.productId = productId;
                this.realCashMicros = realCashMicros;
                this.market = market;
                this.currencyType = currencyType;
                this.currencyCode = currencyCode;
                this.countryCode = countryCode;
            }
        }
        public class Ret : IJsonMessage {
            public DocumentPatch userPatch;
        }
    }
}
