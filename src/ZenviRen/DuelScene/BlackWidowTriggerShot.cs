using ZenviRen.Data;
using static ZenviRen.Data.DB;
using ZenviRen.Presentation;
using ZenviRen.Sound;
using ZenviRen.UI;
using EvtaRel.Duel;

namespace ZenviRen.DuelScene
{
    /// <summary>
    /// Carries the player side, the shard counts and whether the battle line is attacked, plus
    /// projectile data for the on-screen effect.
    /// </summary>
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
    /// Declares no members of its own.
    /// </summary>
    public class BlackWidowTriggerShot : TriggerShotBase
    {
    }
}
