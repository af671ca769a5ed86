/*
 * Request and response for removing mails by a list of 64-bit ids, returning a user document
 * patch.
 */
using ZenviRen.Protocol;
using Newtonsoft.Json;
using SilvervineServerEngine;
using Newtonsoft.Json.Linq;
using System.Security.Cryptography;
using System.Collections.Generic;

namespace ZenviRen.Protocol
{
    public class Mail_Remove
    {
        public class Arg : IJsonMessage
        {
            public System.Collections.Generic.List<long> mailIds;
            
            public Arg(System.Collections.Generic.List<long> mailIds)
            {
                this.mailIds = mailIds;
                // The null check comes after assignment; empty lists or duplicate ids are not
                // rejected here.
                Assert.IsNotNull(mailIds, "must not be null: mailIds List<long>");
            }
        }

        public class Ret : IJsonMessage
        {
            public DocumentPatch userPatch;
            
        }
    }
}
