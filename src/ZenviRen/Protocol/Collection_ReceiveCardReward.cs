/*
 * Request and response for claiming a card reward from a collection named by string, returning a
 * user document patch.
 */
using ZenviRen.Protocol;
using Newtonsoft.Json;
using SilvervineServerEngine;
using Newtonsoft.Json.Linq;
using System.Security.Cryptography;

namespace ZenviRen.Protocol
{
    public class Collection_ReceiveCardReward
    {
        public class Arg : IJsonMessage
        {
            public string collectionName;

            /// <summary>
            /// The name is stored unchecked and may be null.
            /// </summary>
            public Arg(string collectionName)
            {
                this.collectionName = collectionName;
            }
        }

        public class Ret : IJsonMessage
        {
            public DocumentPatch userPatch;
            
        }
    }
}
