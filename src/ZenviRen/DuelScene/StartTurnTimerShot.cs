/*
 * Queues one message that starts the turn timer with the given length and whose-turn flag. The
 * constructor adds no time.
 */
using ZenviRen.Presentation;
using EvtaRel;
using EvtaRel.Duel;
using EvtaRel.Duel.Execution;

namespace ZenviRen.DuelScene
{
    public class StartTurnTimerShot : PresentationShotBase
    {
        public StartTurnTimerShot(bool isMyTurn, float turnTIme)
        {
            messages.Add(duration, new StartTurnTimerMessage()
            {
                IsMyTurn = isMyTurn,
                TurnTime = turnTIme,
            });

        }

    }
}
