/*
 * Arg pairs a CardName with an int level that is unchecked here, so any int, including 0 or a
 * negative value, is stored; Ret exposes a DocumentPatch.
 */
namespace ZenviRen.Protocol {
    using SilvervineServerEngine;
    using EvtaRel;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;

    public class TestingCard_SetLevel {
        public class Arg : IJsonMessage {
            public CardName cardName;
            public int level;
            public Arg(CardName cardName, int level)
            {
                this.cardName = cardName;
                this.level = level;
            }
        }
        public class Ret : IJsonMessage {
            public DocumentPatch userPatch;
        }
    }
}
