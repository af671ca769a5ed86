/*
 * Arg pairs a CardName with an int count that is not range-checked here, so zero or negative
 * values are stored as given; Ret exposes a DocumentPatch.
 */
namespace ZenviRen.Protocol {
    using SilvervineServerEngine;
    using EvtaRel;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;

    public class TestingCard_SetCount {
        public class Arg : IJsonMessage {
            public CardName cardName;
            public int count;
            public Arg(CardName cardName, int count)
            {
                this.cardName = cardName;
                this.count = count;
            }
        }
        public class Ret : IJsonMessage {
            public DocumentPatch userPatch;
        }
    }
}
