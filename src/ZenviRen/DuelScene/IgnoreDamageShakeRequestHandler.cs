using ZenviRen.Presentation;
using Melvezo;

namespace ZenviRen.DuelScene
{
    public class IgnoreDamageShakeRequestQuery : QueryBase
    {
        public int CardID;
    }

    /// <summary>
    /// One-shot: suppresses exactly one damage shake for the card, then removes itself.
    /// </summary>
    internal class IgnoreDamageShakeRequestHandler : DynamicHandlerBase
    {
        private int cardID;

        public IgnoreDamageShakeRequestHandler(int cardID)
        {
            this.cardID = cardID;
        }

        [Handler]
        private bool OnHandle(IgnoreDamageShakeRequestQuery query)
        {
            if (query.CardID == cardID)
            {
                // Destroying before answering true means a second shake for the same card is not
                // suppressed.
                Destroy();
                return true;
            }

            return false;
        }
    }
}
