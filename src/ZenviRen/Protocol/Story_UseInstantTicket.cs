/*
 * Arg names a stage by type and id strings plus an int count, none checked here, so zero or
 * negative counts are stored as given; Ret exposes a DocumentPatch.
 */
namespace ZenviRen.Protocol {
    using SilvervineServerEngine;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;

    public class Story_UseInstantTicket {
        public class Arg : IJsonMessage {
            public string stageType;
            public string stageId;
            public int count;
            public Arg(string stageType, string stageId, int count)
            {
                this.stageType = stageType;
                this.stageId = stageId;
                this.count = count;
            }
        }
        public class Ret : IJsonMessage {
            public DocumentPatch userPatch;
        }
    }
}
