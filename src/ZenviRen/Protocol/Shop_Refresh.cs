namespace ZenviRen.Protocol {
    using SilvervineServerEngine;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;

    /// <summary>
    /// Refreshes the shop named by shopName. The reply carries only a data patch.
    /// </summary>
    public class Shop_Refresh {
        public class Arg : IJsonMessage {
            public string shopName;
            public Arg(string shopName)
            {
                this.shopName = shopName;
            }
        }
        public class Ret : IJsonMessage {
            public DocumentPatch userPatch;
        }
    }
}
