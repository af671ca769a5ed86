/*
 * Builds a two-message trigger shot: a start effect from the source slot and a board message
 * carrying shard counts, the player side and the on-screen projectile data. Both are queued at the
 * same starting offset. Unlike most shots here, its constructor passes the trigger on to the base
 * constructor.
 */
using ZenviRen.Data;
using static ZenviRen.Data.DB;
using ZenviRen.Presentation;
using ZenviRen.Sound;
using ZenviRen.UI;
using EvtaRel.Duel;

namespace ZenviRen.DuelScene
{
    public class BlackWidowTriggerMessage : TriggerPresentationMessageBase
    {
        public bool IsMyPlayer;
        public int ShardCount;
        public int ChangeShardCount;
        public bool IsBattleLineAttack;
        
        // On screen
        public ProjectileBaseData ProjectileData;
    }
    
    /// <summary>
    /// The Black Widow resource trigger.
    /// </summary>
    public class BlackWidowTriggerShot : TriggerShotBase
    {
        /// <summary>
        /// The trigger start, then the shard change on the board; the shot lasts the trigger's time.
        /// </summary>
        public BlackWidowTriggerShot(ZenviRen.Data.TriggerPresentationData trigger, Slot from, bool isMyPlayer, ZenviRen.UI.BattlefieldBoard battlefieldBoard, int shardCount, int changeShardCount, bool isBattleLineAttack) : base(trigger)
        {
            messages.Add(duration, new TriggerStartEffect { From = from, Trigger = trigger });
            // ProjectileData is looked up from the shared presentation repository by
            // ProjectileType.OnScreen on every construction rather than being passed in by the
            // caller.
            messages.Add(duration, new BlackWidowTriggerMessage
            {
                Trigger = trigger, From = from, BattlefieldBoard = battlefieldBoard,
                ShardCount = shardCount, ChangeShardCount = changeShardCount, IsBattleLineAttack = isBattleLineAttack,
                IsMyPlayer = isMyPlayer, ProjectileData = ZenviRen.Data.DB.PresentationDataRepository.Data.ProjectileData.GetData(ZenviRen.Data.ProjectileType.OnScreen),
            });
            // Added only after both messages are queued, so both sit at the pre-increment offset
            // and the shot ends after the trigger's full Duration.
            duration += trigger.Duration;
        }
    }
}
