/*
 * Reads the ranking arena standings: the argument is empty, and the return bundles the caller's
 * own ranker entry, an optional total count, lists of top, nearby and friend rankers, and a
 * dictionary of user cache items keyed by long.
 */
using System.Runtime.CompilerServices;
using System.Collections.Generic;
using EvtaRel;
using SilvervineServerEngine;

namespace ZenviRen.Protocol
{
public class RankingArena_ReadRanking
{
    [MethodImpl(MethodImplOptions.NoInlining)]
    public RankingArena_ReadRanking()
    {
    }

    public class Arg : IJsonMessage
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Arg()
        {
        }
    }

    public class Ret : IJsonMessage
    {
        public PVPRanker myInfo;
        /// <summary>
        /// Nullable, so the total may be absent.
        /// </summary>
        public int? totalCount;
        public List<PVPRanker> topRankers;
        public List<PVPRanker> nearbyRankers;
        public List<PVPRanker> friends;
        public Dictionary<long, UserCacheItem> userCaches;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Ret(
            PVPRanker myInfo,
            int? totalCount,
            List<PVPRanker> topRankers,
            List<PVPRanker> nearbyRankers,
            List<PVPRanker> friends,
            Dictionary<long, UserCacheItem> userCaches
            )
        {
            this.myInfo = myInfo;
            this.totalCount = totalCount;
            this.topRankers = topRankers;
            this.nearbyRankers = nearbyRankers;
            this.friends = friends;
            this.userCaches = userCaches;

            // Only userCaches is asserted; myInfo, totalCount and the three lists may each be
            // null.
            Assert.IsNotNull(userCaches,
                             "must not be null: userCaches Dictionary<long, UserCacheItem>");
        }
    }
}

} // namespace ZenviRen.Protocol
