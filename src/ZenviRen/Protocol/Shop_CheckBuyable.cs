/*
 * Arg names a shop item by string; Ret holds only a bool isBuyable, set through its constructor,
 * and carries no DocumentPatch.
 */
namespace ZenviRen.Protocol {
    using SilvervineServerEngine;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;

    public class Shop_CheckBuyable {
        public class Arg : IJsonMessage {
            public string shopItemName;
            public Arg(string shopItemName)
            {
                this.shopItemName = shopItemName;
            }
        }
        public class Ret : IJsonMessage {
            public bool isBuyable;
            public Ret(bool isBuyable) {
                this.isBuyable = isBuyable;
            }
        }
    }
}
