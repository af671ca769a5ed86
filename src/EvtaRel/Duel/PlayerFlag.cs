/*
 * Per-player flags numbered in order from DrawCard at 0 to TurnTimeout at 18. There is no [Flags]
 * attribute, so these are distinct values, not bit masks.
 */
using Newtonsoft.Json;

namespace EvtaRel.Duel
{
    public enum PlayerFlag
    {
        DrawCard,
        DisableAutoDraw,
        MultiWaveMode,
        BattleLineAttackOccurred,
        DiscardCard,
        Knockouted,
        CanNotUseEventCard,
        BattleLineTaunt,
        ActionCardTaunt,
        CardCostZero,
        CardCostRaise,
        BattleLineWin,
        CantNotDiscard,
        CanNotDefeat,

        ProcessLeaderAfterBattleLineAttack,

        ProcessLeaderAfterBattleLineAttacked,

        RecentUsedCardCost,
        MarkAfterMovedLeaderSkill,
        TurnTimeout
    }
}
