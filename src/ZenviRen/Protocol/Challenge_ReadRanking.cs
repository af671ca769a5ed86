/*
 * Request and response for reading challenge rankings for one season key: the response holds the
 * caller's own entry, an optional total count, and three lists of user entries for top rankers,
 * nearby rankers and friends.
 */
using ZenviRen.Protocol;
using Newtonsoft.Json;
using SilvervineServerEngine;
using Newtonsoft.Json.Linq;
using System.Security.Cryptography;
using System.Collections.Generic;

namespace ZenviRen.Protocol
{
    public class Challenge_ReadRanking
    {
        public class Arg : IJsonMessage
        {
            public string seasonKey;
            
            public Arg(string seasonKey)
            {
                this.seasonKey = seasonKey;
            }
        }

        public class Ret : IJsonMessage
        {
            public ChallengeUserInfo myInfo;
            /// <summary>
            /// Nullable, so a response may omit the total count.
            /// </summary>
            public int? totalCount;
            public System.Collections.Generic.List<ChallengeUserInfo> topRankers;
            public System.Collections.Generic.List<ChallengeUserInfo> nearbyRankers;
            public System.Collections.Generic.List<ChallengeUserInfo> friends;
            
            /// <summary>
            /// Stores all five values as given; none is null-checked, so myInfo or any of the lists
            /// may be null.
            /// </summary>
            public Ret(ChallengeUserInfo myInfo, int? totalCount, System.Collections.Generic.List<ChallengeUserInfo> topRankers, System.Collections.Generic.List<ChallengeUserInfo> nearbyRankers, System.Collections.Generic.List<ChallengeUserInfo> friends)
            {
                this.myInfo = myInfo;
                this.totalCount = totalCount;
                this.topRankers = topRankers;
                this.nearbyRankers = nearbyRankers;
                this.friends = friends;
            }
        }
    }
}
