/*
 * A presentation shot type built from a player, card id and cost.
 */
using EvtaRel;
using ZenviRen.Presentation;

namespace ZenviRen.DuelScene
{
    public class SetHandCardCostShot : PresentationShotBase
    {
        public SetHandCardCostShot(PlayerNo playerNo, int cardId, int cost) : base() { }
    }
}
