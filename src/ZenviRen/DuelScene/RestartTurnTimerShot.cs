/*
 * Restarts the turn timer with one start message that carries the time left and the isMyTurn flag.
 */
using ZenviRen.Presentation;

namespace ZenviRen.DuelScene
{
    public class RestartTurnTimerShot : PresentationShotBase
    {
        public RestartTurnTimerShot(bool isMyTurn, float timeLeft) : base()
        {
            this.messages.Add(this.duration, new StartTurnTimerMessage
            {
                IsMyTurn = isMyTurn,
                TurnTime = timeLeft
            });
        }
    }
}
