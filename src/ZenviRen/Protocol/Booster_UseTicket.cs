/*
 * Request and response for spending a booster ticket with a 64-bit id, returning a user document
 * patch and a parcel output.
 */
using ZenviRen.Protocol;
using Newtonsoft.Json;
using SilvervineServerEngine;
using Newtonsoft.Json.Linq;
using System.Security.Cryptography;

namespace ZenviRen.Protocol
{
    public class Booster_UseTicket
    {
        public class Arg : IJsonMessage
        {
            public long ticketId;
            
            public Arg(long ticketId)
            {
                this.ticketId = ticketId;
            }
        }

        /// <summary>
        /// No declared constructor, so both fields start null until assigned.
        /// </summary>
        public class Ret : IJsonMessage
        {
            public DocumentPatch userPatch;
            public ParcelOutput parcel;
            
        }
    }
}
