using ZenviRen.Data;
using static ZenviRen.Data.DB;
using ZenviRen.Presentation;
using UnityEngine;

namespace ZenviRen.DuelScene
{
    public class TacticalRetrievalTriggerMessage : TriggerPresentationMessageBase
    {
        /// <summary>
        /// The shard count and the change to it are carried to whatever shows this trigger.
        /// </summary>
        public int ShardCount;
        public int ChangeShardCount;
        public bool IsBattleLineAttack;
    }

    /// <summary>
    /// No messages are added, so this shot has zero length.
    /// </summary>
    public class TacticalRetrievalTriggerShot : TriggerShotBase
    {
    }
}
