/*
 * Extension methods on Phase. One gives the phase that follows in the turn cycle, and the other
 * tells which phases count as auto-start.
 */
namespace EvtaRel
{
    public static class PhaseExtensionMethods
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static Phase GetNextPhase(this Phase p)
        {
            // The five listed phases form a loop: TurnBegin, EveryTurnTrigger, Main, Draw,
            // TurnEnd, then back to TurnBegin. Any other value, such as one not listed, moves to
            // MainPhase.
            switch (p)
            {
                case Phase.TurnBeginPhase: return Phase.EveryTurnTriggerPhase;
                case Phase.EveryTurnTriggerPhase: return Phase.MainPhase;
                case Phase.MainPhase: return Phase.DrawPhase;
                case Phase.DrawPhase: return Phase.TurnEndPhase;
                case Phase.TurnEndPhase: return Phase.TurnBeginPhase;
                default: return Phase.MainPhase;
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static bool IsAutoStartPhase(this Phase p)
        {
            switch (p)
            {
                // In the loop, DrawPhase is the only phase that gives false. Any unlisted value
                // also gives false.
                case Phase.TurnBeginPhase: return true;
                case Phase.EveryTurnTriggerPhase: return true;
                case Phase.MainPhase: return true;
                case Phase.TurnEndPhase: return true;
                default: return false;
            }
        }
    }
}
