/*
 * Arg pairs a CardName list with an int count; only the list is null-checked, so an empty list, a
 * zero count or a negative count all pass.
 */
namespace ZenviRen.Protocol {
    using System.Collections.Generic;
    using SilvervineServerEngine;
    using EvtaRel;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;

    public class TestingCard_AddMany {
        public class Arg : IJsonMessage {
            public List<CardName> cardNames;
            public int count;
            public Arg(List<CardName> cardNames, int count) {
                this.cardNames = cardNames;
                this.count = count;
                Assert.IsNotNull( cardNames, "must not be null: cardNames List<CardName>" );
            }
        }
        public class Ret : IJsonMessage {
            public DocumentPatch userPatch;
        }
    }
}
