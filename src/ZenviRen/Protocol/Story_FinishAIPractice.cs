/*
 * Arg pairs a PVPResult with a DuelFinishRecord, without null checks; Ret takes its DocumentPatch
 * through a constructor, which leaves it no parameterless constructor.
 */
namespace ZenviRen.Protocol {
    using SilvervineServerEngine;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;

    public class Story_FinishAIPractice {
        public class Arg : IJsonMessage {
            public PVPResult result;
            public DuelFinishRecord finishRecord;
            public Arg(PVPResult result, DuelFinishRecord finishRecord)
            {
                this.result = result;
                this.finishRecord = finishRecord;
            }
        }
        public class Ret : IJsonMessage {
            public DocumentPatch userPatch;
            /// <summary>
            /// No check follows this assignment, so a null patch is accepted.
            /// </summary>
            public Ret( DocumentPatch userPatch ) {
                this.userPatch = userPatch;
            }
        }
    }
}
