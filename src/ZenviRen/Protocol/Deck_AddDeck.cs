/*
 * Arg bundles a deck name, a LeaderName and a list of CardName values, checking all three for
 * null; Ret exposes a DocumentPatch and declares no constructor.
 */
namespace ZenviRen.Protocol {
    using System.Collections.Generic;
    using SilvervineServerEngine;
    using EvtaRel;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;

    public class Deck_AddDeck {
        public class Arg : IJsonMessage {
            public string deckName;
            public LeaderName leaderCard;
            public List<CardName> cards;
            public Arg(string deckName, LeaderName leaderCard, List<CardName> cards) {
                this.deckName = deckName;
                this.leaderCard = leaderCard;
                this.cards = cards;
                // Only null is tested, so an empty name or an empty card list passes these checks.
                Assert.IsNotNull( deckName, "must not be null: deckName string" );
                Assert.IsNotNull( leaderCard, "must not be null: leaderCard LeaderName" );
                Assert.IsNotNull( cards, "must not be null: cards List<CardName>" );
            }
        }
        public class Ret : IJsonMessage {
            public DocumentPatch userPatch;
        }
    }
}
