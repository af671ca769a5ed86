/*
 * Request and response for checking challenge reward status: the request is empty, and the
 * response gives an availability flag, an optional rank and a season record row.
 */
using ZenviRen.Protocol;
using Newtonsoft.Json;
using SilvervineServerEngine;
using Newtonsoft.Json.Linq;
using System.Security.Cryptography;

namespace ZenviRen.Protocol
{
    public class Challenge_ReadRewardInfo
    {
        public class Arg : IJsonMessage
        {
        }

        public class Ret : IJsonMessage
        {
            public bool available;
            /// <summary>
            /// Nullable, so a rank may be absent.
            /// </summary>
            public int? rank;
            public ChallengeSeasonRecordRow record;
            
            public Ret(bool available, int? rank, ChallengeSeasonRecordRow record)
            {
                this.available = available;
                this.rank = rank;
                this.record = record;
            }
        }
    }
}
