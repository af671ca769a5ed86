/*
 * Request and response for completing a quest named by string, returning a user document patch.
 */
using ZenviRen.Protocol;
using Newtonsoft.Json;
using SilvervineServerEngine;
using Newtonsoft.Json.Linq;
using System.Security.Cryptography;

namespace ZenviRen.Protocol
{
    public class Quest_CompleteQuest
    {
        public class Arg : IJsonMessage
        {
            public string questName;

            /// <summary>
            /// The name is stored without any null or emptiness check.
            /// </summary>
            public Arg(string questName)
            {
                this.questName = questName;
            }
        }

        public class Ret : IJsonMessage
        {
            public DocumentPatch userPatch;
            
        }
    }
}
