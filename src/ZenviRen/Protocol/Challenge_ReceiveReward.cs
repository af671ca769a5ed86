/*
 * Request and response for claiming a challenge reward: the request carries no data and the
 * response returns a user document patch.
 */
using ZenviRen.Protocol;
using Newtonsoft.Json;
using SilvervineServerEngine;
using Newtonsoft.Json.Linq;
using System.Security.Cryptography;

namespace ZenviRen.Protocol
{
    public class Challenge_ReceiveReward
    {
        public class Arg : IJsonMessage
        {
        }

        public class Ret : IJsonMessage
        {
            public DocumentPatch userPatch;
            
        }
    }
}
