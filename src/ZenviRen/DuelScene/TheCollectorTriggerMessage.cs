/*
 * Message for the Collector trigger, carrying success, the IsMyPlayer flag, shard counts and the
 * battle line attack flag.
 */
using EvtaRel.Duel.Execution;
using Melvezo;

using System.Runtime.CompilerServices;


namespace ZenviRen.DuelScene
{
    public class TheCollectorTriggerMessage : TriggerPresentationMessageBase
    {
        public bool IsSuccess;
        public bool IsMyPlayer = false;
        public int ShardCount;
        public int ChangeShardCount;
        public bool IsBattleLineAttack;
    }
}
