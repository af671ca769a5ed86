/*
 * Request and response for delivering a parcel for one 64-bit mail id, returning a user document
 * patch.
 */
using ZenviRen.Protocol;
using Newtonsoft.Json;
using SilvervineServerEngine;
using Newtonsoft.Json.Linq;
using System.Security.Cryptography;

namespace ZenviRen.Protocol
{
    public class Mail_DeliverParcel
    {
        public class Arg : IJsonMessage
        {
            public long mailId;
            
            public Arg(long mailId)
            {
                this.mailId = mailId;
            }
        }

        public class Ret : IJsonMessage
        {
            /// <summary>
            /// No declared constructor, so userPatch starts null.
            /// </summary>
            public DocumentPatch userPatch;
            
        }
    }
}
