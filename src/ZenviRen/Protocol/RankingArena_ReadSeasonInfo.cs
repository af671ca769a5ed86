/*
 * Reads ranking arena season info: the argument is empty, and the return holds the last season and
 * a schedule row, both plain fields without a constructor or null check.
 */
using System.Runtime.CompilerServices;
using EvtaRel;
using SilvervineServerEngine;

namespace ZenviRen.Protocol
{
public class RankingArena_ReadSeasonInfo
{
    [MethodImpl(MethodImplOptions.NoInlining)]
    public RankingArena_ReadSeasonInfo()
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
        public PVPSeason lastSeason;
        public ScheduleRow schedule;
    }
}

} // namespace ZenviRen.Protocol
