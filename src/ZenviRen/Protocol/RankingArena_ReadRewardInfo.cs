/*
 * Reads ranking arena reward info: the argument is empty, and the return says whether a reward is
 * available, with an optional rank and a season record row.
 */
using System.Runtime.CompilerServices;
using EvtaRel;
using SilvervineServerEngine;

namespace ZenviRen.Protocol
{
public class RankingArena_ReadRewardInfo
{
    [MethodImpl(MethodImplOptions.NoInlining)]
    public RankingArena_ReadRewardInfo()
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
        public bool available;
        /// <summary>
        /// Nullable and unchecked, as is record, so test it before use even when available is true.
        /// </summary>
        public int? rank;
        public SeasonRecordRow record;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Ret(
            bool available,
            int? rank,
            SeasonRecordRow record
            )
        {
            this.available = available;
            this.rank = rank;
            this.record = record;

        }
    }
}

} // namespace ZenviRen.Protocol
