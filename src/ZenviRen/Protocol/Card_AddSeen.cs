/*
 * Arg carries a list of CardName values and Ret a DocumentPatch; both are IJsonMessage types whose
 * fields are set through their constructors.
 */
namespace ZenviRen.Protocol {
    using System.Collections.Generic;
    using SilvervineServerEngine;
    using EvtaRel;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;

    public class Card_AddSeen {
        public class Arg : IJsonMessage {
            public List<CardName> cardNames;
            public Arg(List<CardName> cardNames) {
                this.cardNames = cardNames;
                // Only null is rejected; an empty list passes this check.
                Assert.IsNotNull( cardNames, "must not be null: cardNames List<CardName>" );
            }
        }
        public class Ret : IJsonMessage {
            public DocumentPatch userPatch;
            public Ret( DocumentPatch userPatch ) {
                this.userPatch = userPatch;
            }
        }
    }
}
