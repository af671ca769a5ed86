using ZenviRen.Presentation;
using EvtaRel;
using EvtaRel.Duel;
using EvtaRel.Duel.Execution;

namespace ZenviRen.DuelScene
{
    /// <summary>
    /// Carries no messages of its own, so it takes only the base duration.
    /// </summary>
    public class SetTurnSideShot : PresentationShotBase
    {
        /// <summary>
        /// skipPopup: the turn side changes without the turn announcement.
        /// </summary>
        public SetTurnSideShot(PlayerNo playerNo, bool isMyTurn, bool skipPopup)
        {
            messages.Add(duration, new SetTurnSideMessage { Player = playerNo, IsMyTurn = isMyTurn });
        }
    }
}
