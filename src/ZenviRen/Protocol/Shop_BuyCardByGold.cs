/*
 * Arg pairs a CardName with an int amount that is unchecked here, so zero or negative amounts are
 * stored as given; Ret holds a DocumentPatch and a shopItemName string.
 */
namespace ZenviRen.Protocol {
    using SilvervineServerEngine;
    using EvtaRel;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;

    public class Shop_BuyCardByGold {
        public class Arg : IJsonMessage {
            public CardName cardName;
            public int amount;
            public Arg(CardName cardName, int amount)
            {
                this.cardName = cardName;
                this.amount = amount;
            }
        }
        public class Ret : IJsonMessage {
            public DocumentPatch userPatch;
            public string shopItemName;
        }
    }
}
