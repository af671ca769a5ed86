/*
 * Arg names a stage by type and id strings and picks a deck by int deckIndex, none of them checked
 * here; Ret exposes a DocumentPatch.
 */
namespace ZenviRen.Protocol {
    using SilvervineServerEngine;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;

    public class Story_Start {
        public class Arg : IJsonMessage {
            public string stageType;
            public string stageId;
            public int deckIndex;
            public Arg(string stageType, string stageId, int deckIndex)
            {
                this.stageType = stageType;
                this.stageId = stageId;
                this.deckIndex = deckIndex;
            }
        }
        public class Ret : IJsonMessage {
            public DocumentPatch userPatch;
        }
    }
}
