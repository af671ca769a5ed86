/*
 * Defines ExlieAfterKnockOutMessage, which carries a card with its appear and hold times. It also
 * defines a shot that queues that message once and lengthens itself by those same times.
 */
using EvtaRel;
using ZenviRen.Presentation;
using static ZenviRen.Data.DB;

namespace ZenviRen.DuelScene
{
    public class ExlieAfterKnockOutMessage : PresentationMessageBase
    {
        public CardDesc CardDesc;

        public float CardAppearDuration;

        public float CardHoldDuration;
    }
    class ExileAfterKnockOutShot : PresentationShotBase
    {
        private const float CardAppearDuration = 0.3f;
        private const float CardHoldDuration = 1f;

        public ExileAfterKnockOutShot(CardDesc cardDesc)
        {
            // The same constants go into both the message and duration, so the receiver's timings
            // and the shot's length stay equal: 0.3 + 1 = 1.3.
            messages.Add(duration, new ExlieAfterKnockOutMessage { CardDesc = cardDesc, CardAppearDuration = CardAppearDuration, CardHoldDuration = CardHoldDuration });
            duration += CardAppearDuration + CardHoldDuration;
        }
    }
}
