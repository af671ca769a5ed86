/*
 * Batch form of parcel delivery: the request carries a list of 64-bit mail ids and the response
 * returns one user document patch for the whole batch.
 */
using ZenviRen.Protocol;
using Newtonsoft.Json;
using SilvervineServerEngine;
using Newtonsoft.Json.Linq;
using System.Security.Cryptography;
using System.Collections.Generic;

namespace ZenviRen.Protocol
{
    public class Mail_DeliverParcelMany
    {
        public class Arg : IJsonMessage
        {
            public System.Collections.Generic.List<long> mailIds;
            
            public Arg(System.Collections.Generic.List<long> mailIds)
            {
                this.mailIds = mailIds;
                // Asserted only after assignment; a non-null empty list passes.
                Assert.IsNotNull(mailIds, "must not be null: mailIds List<long>");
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
