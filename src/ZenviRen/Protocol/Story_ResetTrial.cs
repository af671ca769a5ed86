/*
 * Arg is empty, so the message carries no input; Ret exposes a single DocumentPatch.
 */
namespace ZenviRen.Protocol {
    using SilvervineServerEngine;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;

    public class Story_ResetTrial {
        public class Arg : IJsonMessage {
        }
        public class Ret : IJsonMessage {
            public DocumentPatch userPatch;
        }
    }
}
