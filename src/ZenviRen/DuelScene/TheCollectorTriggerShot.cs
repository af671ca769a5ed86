using EvtaRel;

namespace ZenviRen.DuelScene
{
    /// <summary>
    /// Shot type for the Collector trigger.
    /// </summary>
    public class TheCollectorTriggerShot : TriggerShotBase
    {
        /// <summary>
        /// The trigger start, then the shard change on the board; the shot lasts the trigger's time.
        /// </summary>
        public TheCollectorTriggerShot(ZenviRen.Data.TriggerPresentationData trigger, Slot from, bool isIncrease, bool isMyPlayer, ZenviRen.UI.BattlefieldBoard battlefieldBoard, int shardCount, int changeShardCount, bool isBattleLineAttack) : base(trigger)
        {
            messages.Add(duration, new TriggerStartEffect { From = from, Trigger = trigger });
            messages.Add(duration, new TheCollectorTriggerMessage
            {
                Trigger = trigger, From = from, BattlefieldBoard = battlefieldBoard,
                ShardCount = shardCount, ChangeShardCount = changeShardCount, IsBattleLineAttack = isBattleLineAttack,
                IsSuccess = isIncrease, IsMyPlayer = isMyPlayer,
            });
            duration += trigger.Duration;
        }
    }
}
