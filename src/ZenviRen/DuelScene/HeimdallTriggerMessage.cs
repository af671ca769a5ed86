/*
 * Message for the Heimdall trigger, carrying shard counts, whether it is a battle line attack and
 * whether the spike is broken.
 */
using ZenviRen.UI;
using EvtaRel;
using Melvezo;

using System.Runtime.CompilerServices;

namespace ZenviRen.DuelScene
{
    public class HeimdallTriggerMessage : TriggerPresentationMessageBase
    {
        public bool IsMyPlayer = false;
        public int ShardCount;
        public int ChangeShardCount;
        public bool IsBattleLineAttack;
        public bool IsSpikeBroken;
    }
}
