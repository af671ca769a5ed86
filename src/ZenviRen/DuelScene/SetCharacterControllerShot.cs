using ZenviRen.Presentation;
using EvtaRel;

namespace ZenviRen.DuelScene
{
    /// <summary>
    /// Hands the character to its new controller; isPresentation is not read.
    /// </summary>
    public class SetCharacterControllerShot : PresentationShotBase
    {
        public SetCharacterControllerShot(CardDesc cardDesc, PlayerNo newController, bool isPresentation)
        {
            messages.Add(duration, new SetCharacterControllerMessage { CardID = cardDesc.CardId, Card = cardDesc, NewController = newController });
        }
    }
}
