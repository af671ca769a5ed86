/*
 * Arg names a deck by int index and supplies a LeaderName and a CardName list; Ret exposes a
 * DocumentPatch.
 */
namespace ZenviRen.Protocol {
    using System.Collections.Generic;
    using SilvervineServerEngine;
    using EvtaRel;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;

    public class Deck_ModifyDeck {
        public class Arg : IJsonMessage {
            public int deckIndex;
            public LeaderName leaderCard;
            public List<CardName> cards;
            public Arg(int deckIndex, LeaderName leaderCard, List<CardName> cards) {
                this.deckIndex = deckIndex;
                this.leaderCard = leaderCard;
                this.cards = cards;
                // Only the two reference arguments are null-checked; deckIndex is a value type and
                // is taken as given, negative values included.
                Assert.IsNotNull( leaderCard, "must not be null: leaderCard LeaderName" );
                Assert.IsNotNull( cards, "must not be null: cards List<CardName>" );
            }
        }
        public class Ret : IJsonMessage {
            public DocumentPatch userPatch;
        }
    }
}
