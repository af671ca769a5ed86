namespace ZenviRen.DuelScene
{
    /// <summary>
    /// What a trigger shot routine needs to present (listed on its ShotAttribute): the kinds of
    /// board change its shot plays itself. Multiple marks routines that present several of them.
    /// </summary>
    public enum RequiredExecutionType
    {
        None,
        Multiple,
        Comment,
        ShowBattleLog,
        AgentOn3DBoard,
        AgentAppear,
        AgentDisappear,
        AgentDamageOn3DBoard,
        AgentHealOn3DBoard,
        AgentBuffOn3DBoard,
        AgentDebuffOn3DBoard,
        AgentMoveOn3DBoard,
        AgentCustomAnimatinoOn3DBoard,
        AgentMuitlTiming,
        MoveCharacter,
        ChangeTileMovableState,
        PlayResourceIconChangeTransform,
        PlayingDirectionOfArrowAsBackward,
        SendAreaToPresentation,
    }
}
