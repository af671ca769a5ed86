/*
 * Presentation message announcing that a trigger hit, carrying the card's ID.
 */
using ZenviRen.DuelScene;

namespace ZenviRen.DuelScene
{
    public class OnTriggerHit : Presentation.PresentationMessageBase
    {
        public int CardID;
        public OnTriggerHit(int cardID)
        {
            CardID = cardID;
        }
    }
}
