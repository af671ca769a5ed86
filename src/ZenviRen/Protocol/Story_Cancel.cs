/*
 * Arg pairs a stageType string with a DuelFinishRecord, and neither is null-checked here, unlike
 * the matching fields in Story_Finish; Ret exposes a DocumentPatch.
 */
namespace ZenviRen.Protocol {
    using SilvervineServerEngine;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;

    public class Story_Cancel {
        public class Arg : IJsonMessage {
            public string stageType;
            public DuelFinishRecord finishRecord;
            public Arg(string stageType, DuelFinishRecord finishRecord)
            {
                this.stageType = stageType;
                this.finishRecord = finishRecord;
            }
        }
        public class Ret : IJsonMessage {
            public DocumentPatch userPatch;
        }
    }
}
