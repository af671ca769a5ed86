/*
 * Queues one message, at the shot's current duration, that sets the given player's leader maximum
 * resource count to the passed value.
 */
using ZenviRen.Presentation;
using EvtaRel;
using EvtaRel.Duel;
using EvtaRel.Duel.Execution;
using Melvezo;

namespace ZenviRen.DuelScene
{
    class SetPlayerMaxResourceCountShot : PresentationShotBase
    {
        public SetPlayerMaxResourceCountShot(PlayerNo playerNo, int maxResourceCount)
        {
            messages.Add(duration, new SetLeaderMaxResourceMessage()
            {
                Player = playerNo,
                MaxResourceCount = maxResourceCount
            });
        }
    }
}
