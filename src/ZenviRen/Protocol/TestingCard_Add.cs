/*
 * Arg wraps a single CardName; Ret declares no constructor, so its DocumentPatch field stays null
 * until assigned.
 */
namespace ZenviRen.Protocol {
    using SilvervineServerEngine;
    using EvtaRel;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;

    public class TestingCard_Add {
        public class Arg : IJsonMessage {
            public CardName cardName;
            public Arg(CardName cardName)
            {
                this.cardName = cardName;
            }
        }
        public class Ret : IJsonMessage {
            public DocumentPatch userPatch;
        }
    }
}
