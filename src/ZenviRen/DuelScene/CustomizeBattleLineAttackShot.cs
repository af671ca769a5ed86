using Melvezo;
using ZenviRen.Presentation;
using static ZenviRen.Data.DB;
using EvtaRel;

namespace ZenviRen.DuelScene
{
    /// <summary>
    /// Shot that sets the battle line attack options; holds no messages of its own.
    /// </summary>
    class CustomizeBattleLineAttackShot : PresentationShotBase
    {
        /// <summary>
        /// While active, the all-out attack uses these options instead of determining its own.
        /// </summary>
        public CustomizeBattleLineAttackShot(bool useLeaderPopup, bool useGroupPanel, bool useSideCutIn, bool useLastCutIn, bool active)
        {
            var option = GameSystem.FindModule<AllOutAttackOptionModule>();
            option.LockOption = active;
            if (!active)
                return;
            option.SetOption(BattlelineAttackType.DisableLeaderPopup, !useLeaderPopup);
            option.SetOption(BattlelineAttackType.DisableGroupPanel, !useGroupPanel);
            option.SetOption(BattlelineAttackType.DisableCharacterPanel, !useSideCutIn);
            option.SetOption(BattlelineAttackType.UseLastCharacterPanel, useLastCutIn);
        }
    }
}
