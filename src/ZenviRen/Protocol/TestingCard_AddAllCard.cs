/*
 * Arg is empty, so no card is named; Ret exposes one DocumentPatch.
 */
namespace ZenviRen.Protocol {
    using SilvervineServerEngine;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;

    public class TestingCard_AddAllCard {
        public class Arg : IJsonMessage {
        }
        public class Ret : IJsonMessage {
            public DocumentPatch userPatch;
        }
    }
}
