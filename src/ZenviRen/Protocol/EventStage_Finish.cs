/*
 * Request and response for finishing an event stage: the request names the stage, carries a duel
 * finish record and a list of star flags, and the response returns a user document patch.
 */
using ZenviRen.Protocol;
using Newtonsoft.Json;
using SilvervineServerEngine;
using Newtonsoft.Json.Linq;
using System.Security.Cryptography;
using System.Collections.Generic;

namespace ZenviRen.Protocol
{
    public class EventStage_Finish
    {
        public class Arg : IJsonMessage
        {
            public string eventStageId;
            public DuelFinishRecord finishRecord;
            public System.Collections.Generic.List<bool> stars;
            
            public Arg(string eventStageId, DuelFinishRecord finishRecord, System.Collections.Generic.List<bool> stars)
            {
                this.eventStageId = eventStageId;
                this.finishRecord = finishRecord;
                this.stars = stars;
                // The assertions run only after all three fields are assigned; they test for null
                // only, so an empty stars list or an empty stage id passes.
                Assert.IsNotNull(eventStageId, "must not be null: eventStageId string");
                Assert.IsNotNull(finishRecord, "must not be null: finishRecord DuelFinishRecord");
                Assert.IsNotNull(stars, "must not be null: stars List<bool>");
            }
        }

        public class Ret : IJsonMessage
        {
            public DocumentPatch userPatch;
            
        }
    }
}
