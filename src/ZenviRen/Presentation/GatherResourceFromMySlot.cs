/*
 * Trigger message that also carries the player resource count execution it presents.
 */
using ZenviRen.Data;
using ZenviRen.Presentation;
using ZenviRen.DuelScene;
using EvtaRel.Duel.Execution;

namespace ZenviRen.Presentation
{
    public class GatherResourceFromMySlot : TriggerPresentationMessageBase
    {
        public SetPlayerResourceCount SetPlayerResourceCount;
    }
}
