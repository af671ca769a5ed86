/*
 * Reads top ranking arena rankers: the argument gives the int from, and the return holds the
 * ranker list together with a dictionary of user cache items keyed by long.
 */
using System.Runtime.CompilerServices;
using System.Collections.Generic;
using EvtaRel;
using SilvervineServerEngine;

namespace ZenviRen.Protocol
{
public class RankingArena_ReadTopRanking
{
    [MethodImpl(MethodImplOptions.NoInlining)]
    public RankingArena_ReadTopRanking()
    {
    }

    public class Arg : IJsonMessage
    {
        /// <summary>
        /// Not validated here; any int, negative values included, is passed on as is.
        /// </summary>
        public int from;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Arg(
            int from
            )
        {
            this.from = from;

        }
    }

    public class Ret : IJsonMessage
    {
        public List<PVPRanker> result;
        public Dictionary<long, UserCacheItem> userCaches;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Ret(
            List<PVPRanker> result,
            Dictionary<long, UserCacheItem> userCaches
            )
        {
            this.result = result;
            this.userCaches = userCaches;

            // Only userCaches is asserted; result may be null.
            Assert.IsNotNull(userCaches,
                             "must not be null: userCaches Dictionary<long, UserCacheItem>");
        }
    }
}

} // namespace ZenviRen.Protocol
