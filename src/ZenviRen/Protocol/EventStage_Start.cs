/*
 * Request and response for starting an event stage, naming the stage by string id and a deck by
 * index, and returning a user document patch.
 */
using ZenviRen.Protocol;
using Newtonsoft.Json;
using SilvervineServerEngine;
using Newtonsoft.Json.Linq;
using System.Security.Cryptography;

namespace ZenviRen.Protocol
{
    public class EventStage_Start
    {
        public class Arg : IJsonMessage
        {
            public string eventStageId;
            public int deckIndex;

            /// <summary>
            /// Neither value is checked.
            /// </summary>
            public Arg(string eventStageId, int deckIndex)
            {
                this.eventStageId = eventStageId;
                this.deckIndex = deckIndex;
            }
        }

        public class Ret : IJsonMessage
        {
            public DocumentPatch userPatch;
            
        }
    }
}
