/*
 * Arg holds only an int deckIndex, with no range check; Ret is an empty IJsonMessage.
 */
namespace ZenviRen.Protocol {
    using SilvervineServerEngine;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;

    public class Story_StartAIPractice {
        public class Arg : IJsonMessage {
            public int deckIndex;
            public Arg(int deckIndex) {
                this.deckIndex = deckIndex;
            }
        }
        public class Ret : IJsonMessage {
        }
    }
}
