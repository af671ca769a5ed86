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
    /// The tactical retrieval resource trigger.
    /// </summary>
    public class TacticalRetrievalTriggerShot : TriggerShotBase
    {
        /// <summary>
        /// The trigger start, then the shard change on the board; the shot lasts the trigger's time.
        /// </summary>
        public TacticalRetrievalTriggerShot(ZenviRen.Data.TriggerPresentationData trigger, Slot from, int shardCount, int changeShardCount, bool isBattleLineAttack, ZenviRen.UI.BattlefieldBoard battlefieldBoard) : base(trigger)
        {
            messages.Add(duration, new TriggerStartEffect { From = from, Trigger = trigger });
            messages.Add(duration, new TacticalRetrievalTriggerMessage
            {
                Trigger = trigger, From = from, BattlefieldBoard = battlefieldBoard,
                ShardCount = shardCount, ChangeShardCount = changeShardCount, IsBattleLineAttack = isBattleLineAttack,
            });
            duration += trigger.Duration;
        }
    }
}
