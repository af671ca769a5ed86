/*
 * Reads the ranking arena season record: the argument is empty, and the return holds a user
 * document patch and a season record row, neither of them assigned by a constructor.
 */
using System.Runtime.CompilerServices;
using EvtaRel;
using SilvervineServerEngine;

namespace ZenviRen.Protocol
{
public class RankingArena_ReadSeasonRecord
{
    [MethodImpl(MethodImplOptions.NoInlining)]
    public RankingArena_ReadSeasonRecord()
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
        public DocumentPatch userPatch;
        public SeasonRecordRow record;
    }
}

} // namespace ZenviRen.Protocol
