/*
 * Request and response for finishing an AI duel: the request is empty, and the response returns a
 * user document patch and an optional server result.
 */
using ZenviRen.Protocol;
using Newtonsoft.Json;
using SilvervineServerEngine;
using Newtonsoft.Json.Linq;
using System.Security.Cryptography;

namespace ZenviRen.Protocol
{
    public class AIDuel_Finish
    {
        public class Arg : IJsonMessage
        {
        }

        public class Ret : IJsonMessage
        {
            public DocumentPatch userPatch;
            public PVPResult? serverResult;
            
            public Ret(DocumentPatch userPatch, PVPResult? serverResult)
            {
                this.userPatch = userPatch;
                this.serverResult = serverResult;
                // Checked after both fields are set; serverResult is allowed to be null.
                Assert.IsNotNull(userPatch, "must not be null: userPatch DocumentPatch");
            }
        }
    }
}
