/*
 * Request and response for claiming a star reward for one chapter of a named collection, returning
 * a user document patch.
 */
using ZenviRen.Protocol;
using Newtonsoft.Json;
using SilvervineServerEngine;
using Newtonsoft.Json.Linq;
using System.Security.Cryptography;

namespace ZenviRen.Protocol
{
    public class Collection_ReceiveStarReward
    {
        public class Arg : IJsonMessage
        {
            public string collectionName;
            /// <summary>
            /// The chapter index is a string, unlike the int deck indexes in the duel and stage
            /// requests.
            /// </summary>
            public string chapterIndex;

            public Arg(string collectionName, string chapterIndex)
            {
                this.collectionName = collectionName;
                this.chapterIndex = chapterIndex;
            }
        }

        public class Ret : IJsonMessage
        {
            public DocumentPatch userPatch;
            
        }
    }
}
