/*
 * Arg names a shop item by string and adds an isBuyingTimeBonus flag; Ret exposes a DocumentPatch
 * that stays null until assigned, because Ret declares no constructor.
 */
namespace ZenviRen.Protocol {
    using SilvervineServerEngine;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;

    public class Shop_Buy {
        public class Arg : IJsonMessage {
            public string shopItemName;
            public bool isBuyingTimeBonus;
            public Arg(string shopItemName, bool isBuyingTimeBonus)
            {
                this.shopItemName = shopItemName;
                this.isBuyingTimeBonus = isBuyingTimeBonus;
            }
        }
        public class Ret : IJsonMessage {
            public DocumentPatch userPatch;
        }
    }
}
