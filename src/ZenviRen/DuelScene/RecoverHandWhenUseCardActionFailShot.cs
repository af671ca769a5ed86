/*
 * When a card-use action fails, queues one message at the shot's current duration that gives the
 * player's card back to the shown hand.
 */
using ZenviRen.Presentation;
using EvtaRel;

namespace ZenviRen.DuelScene
{
    public class RecoverHandWhenUseCardActionFailShot : PresentationShotBase
    {

        public RecoverHandWhenUseCardActionFailShot(
            EvtaRel.PlayerNo playerNo,
            EvtaRel.CardDesc card
            ) : base()
        {
            this.messages.Add(this.duration, new RecoverHandCardWhenUseCardActionFailMessage
            {
                Player = playerNo,
                Card = card,
            });
        }
    }
}
