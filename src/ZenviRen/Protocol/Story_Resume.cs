/*
 * Arg names a stage by type and id strings, both unchecked here; Ret is an empty IJsonMessage with
 * no fields.
 */
namespace ZenviRen.Protocol {
    using SilvervineServerEngine;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;

    public class Story_Resume {
        public class Arg : IJsonMessage {
            public string stageType;
            public string stageId;
            public Arg(string stageType, string stageId)
            {
                this.stageType = stageType;
                this.stageId = stageId;
            }
        }
        public class Ret : IJsonMessage {
        }
    }
}
