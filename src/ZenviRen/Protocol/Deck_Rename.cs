/*
 * Arg pairs an int deckIndex with a newName string, neither checked here, so a null or empty name
 * is stored as given; Ret exposes a DocumentPatch.
 */
namespace ZenviRen.Protocol {
    using SilvervineServerEngine;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;

    public class Deck_Rename {
        public class Arg : IJsonMessage {
            public int deckIndex;
            public string newName;
            public Arg(int deckIndex, string newName)
            {
                this.deckIndex = deckIndex;
                this.newName = newName;
            }
        }
        public class Ret : IJsonMessage {
            public DocumentPatch userPatch;
        }
    }
}
