/*
 * Arg carries only an int deckIndex, with no range check here; Ret exposes a DocumentPatch and
 * declares no constructor.
 */
namespace ZenviRen.Protocol {
    using SilvervineServerEngine;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;

    public class Deck_DeleteDeck {
        public class Arg : IJsonMessage {
            public int deckIndex;
            public Arg(int deckIndex) {
                this.deckIndex = deckIndex;
            }
        }
        public class Ret : IJsonMessage {
            public DocumentPatch userPatch;
        }
    }
}
