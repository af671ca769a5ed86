/*
 * Declares an Arg message holding one eventStageId string and a Ret message holding a userPatch,
 * both filled by their constructors.
 */
using EvtaRel;
using SilvervineServerEngine;
using Assert = SilvervineServerEngine.Assert;

namespace ZenviRen.Protocol
{
    public class Testing_ResetEventStage
    {
        public class Arg : IJsonMessage
        {
            public string eventStageId;
            /// <summary>
            /// eventStageId is stored unchecked, null included.
            /// </summary>
            public Arg(string eventStageId)
            {
                this.eventStageId = eventStageId;
            }
        }

        public class Ret : IJsonMessage
        {
            public DocumentPatch userPatch;

            public Ret(DocumentPatch userPatch)
            {
                this.userPatch = userPatch;
            }
        }
    }
}
