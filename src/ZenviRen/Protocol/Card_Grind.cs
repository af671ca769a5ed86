/*
 * Arg wraps one CardName given at construction; Ret declares no constructor, so its userPatch
 * field stays null until something assigns it.
 */
namespace ZenviRen.Protocol {
    using SilvervineServerEngine;
    using EvtaRel;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;

    public class Card_Grind {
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
