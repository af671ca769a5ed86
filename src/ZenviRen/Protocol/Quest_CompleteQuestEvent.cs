/*
 * Request and response for completing a quest event named by string, returning a user document
 * patch.
 */
using ZenviRen.Protocol;
using Newtonsoft.Json;
using SilvervineServerEngine;
using Newtonsoft.Json.Linq;
using System.Security.Cryptography;

namespace ZenviRen.Protocol
{
    public class Quest_CompleteQuestEvent
    {
        public class Arg : IJsonMessage
        {
            public string questEventName;

            /// <summary>
            /// Stores the event name as given, with no null or emptiness check.
            /// </summary>
            public Arg(string questEventName)
            {
                this.questEventName = questEventName;
            }
        }

        public class Ret : IJsonMessage
        {
            public DocumentPatch userPatch;
            
        }
    }
}
