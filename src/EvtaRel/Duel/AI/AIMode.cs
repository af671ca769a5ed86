using System;

namespace EvtaRel.Duel.AI
{
    /// <summary>
    /// Decides which AI cycle runs: mode-specific ones, the default one, or none.
    /// </summary>
    [Serializable]
    public enum AIMode
    {
        // AI를 사용하긴하나 다른 default 사이클을 그대로 사용할 경우
        Default,
        Campaign,
        Comics,
        Arena,
        Challenge,
        SpecialOps,
        AIPractice,

        // AI를 사용하지 않고 특정 행위가 불가능한 경우
        TurnSkip,
        // AI를 완전히 사용하지 않는 경우
        Disable,
        OnlyMove,
        Always,
        Normal,
        Merge,
        // 디버그 메뉴에서 내 자리를 AI가 대신 두는 경우
        GamerCheckingBithmush,
    }
}
