using ZenviRen.Presentation;
using EvtaRel;
using EvtaRel.Duel;
using EvtaRel.Duel.Execution;

namespace ZenviRen.DuelScene
{
    /// <summary>
    /// Carries no messages of its own, so it takes only the base duration.
    /// </summary>
    public class SetTurnShot : PresentationShotBase
    {
        /// <summary>
        /// skipPopup: the turn announcement is not shown, only the turn number is set.
        /// </summary>
        public SetTurnShot(int turn, bool skipPopup)
        {
            messages.Add(duration, new SetTurnMessage { Turn = turn });
        }
    }
}
