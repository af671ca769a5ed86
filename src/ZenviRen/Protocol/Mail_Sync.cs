/*
 * Request and response for syncing mail: the request is empty and the response carries a document
 * table resync.
 */
using ZenviRen.Protocol;
using Newtonsoft.Json;
using SilvervineServerEngine;
using Newtonsoft.Json.Linq;
using System.Security.Cryptography;

namespace ZenviRen.Protocol
{
    public class Mail_Sync
    {
        public class Arg : IJsonMessage
        {
        }

        public class Ret : IJsonMessage
        {
            public DocumentTableResync resync;
            
        }
    }
}
