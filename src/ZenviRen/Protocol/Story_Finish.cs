/*
 * Arg carries a stage type and id, a DuelFinishRecord and a list of bool stars, all four
 * null-checked after assignment; Ret exposes a DocumentPatch and declares no constructor.
 */
namespace ZenviRen.Protocol {
    using System.Collections.Generic;
    using SilvervineServerEngine;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;

    public class Story_Finish {
        public class Arg : IJsonMessage {
            public string stageType;
            public string stageId;
            public DuelFinishRecord finishRecord;
            /// <summary>
            /// The length and contents of this list are not checked here, so an empty list passes
            /// the null check below.
            /// </summary>
            public List<bool> stars;
            public Arg(string stageType, string stageId, DuelFinishRecord finishRecord, List<bool> stars) {
                this.stageType = stageType;
                this.stageId = stageId;
                this.finishRecord = finishRecord;
                this.stars = stars;
                Assert.IsNotNull( stageType, "must not be null: stageType string" );
                Assert.IsNotNull( stageId, "must not be null: stageId string" );
                Assert.IsNotNull( finishRecord, "must not be null: finishRecord DuelFinishRecord" );
                Assert.IsNotNull( stars, "must not be null: stars List<bool>" );
            }
        }
        public class Ret : IJsonMessage {
            public DocumentPatch userPatch;
        }
    }
}
