/*
 * Queues one message at the current duration that links a card with an area condition, added or
 * cleared as isAdd says.
 */
using EvtaRel;
using ZenviRen.Presentation;
using EvtaRel.Duel;

namespace ZenviRen.DuelScene
{
    public class SetAreaConditionEffectCharacterShot : PresentationShotBase
    {
        public SetAreaConditionEffectCharacterShot(int conditionId, int cardId, bool isAdd)
        {
            messages.Add(duration, new SetAreaConditionEffectCharacterMessage { CardID = cardId, ConditionID = conditionId, IsAdd = isAdd });
        }
    }
}
