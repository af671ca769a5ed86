/*
 * Arg wraps one CardName given at construction; Ret exposes a DocumentPatch and declares no
 * constructor.
 */
namespace ZenviRen.Protocol {
    using SilvervineServerEngine;
    using EvtaRel;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;

    public class TestingCard_Delete {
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
