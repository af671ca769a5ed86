/*
 * Request and response for removing receipts, returning a user document patch; the request's id
 * list is named mailIds, as in the mail removal message.
 */
using ZenviRen.Protocol;
using Newtonsoft.Json;
using SilvervineServerEngine;
using Newtonsoft.Json.Linq;
using System.Security.Cryptography;
using System.Collections.Generic;

namespace ZenviRen.Protocol
{
    public class Receipt_Remove
    {
        public class Arg : IJsonMessage
        {
            public System.Collections.Generic.List<long> mailIds;
            
            public Arg(System.Collections.Generic.List<long> mailIds)
            {
                this.mailIds = mailIds;
                // Null is asserted after assignment; an empty list passes.
                Assert.IsNotNull(mailIds, "must not be null: mailIds List<long>");
            }
        }

        public class Ret : IJsonMessage
        {
            public DocumentPatch userPatch;
            
        }
    }
}
