/*
 * Queues one message that sets a player's leader resource count. It carries the resulting count
 * and the change, and passes the source slot number and the battle-line attack flag through as
 * given.
 */
using ZenviRen.Presentation;
using EvtaRel;
using EvtaRel.Duel;
using EvtaRel.Duel.Execution;
using Melvezo;

namespace ZenviRen.DuelScene
{
    public class SetPlayerResourceCountShot : PresentationShotBase
    {
        public SetPlayerResourceCountShot(PlayerNo playerNo, int resultResourceCount, int changeResourceCount, int fromSlotEnum, bool isBattleLineAttack)
        {
            // Nothing here checks that the result and the change agree, so the caller must pass
            // matching values.
            messages.Add(duration, new SetLeaderResourceMessage()
            {
                Player = playerNo,
                ResultResourceCount = resultResourceCount,
                ChangeResourceCount = changeResourceCount,
                FromSlotEnum = fromSlotEnum,
                IsBattleLineAttack = isBattleLineAttack
            });
        }
    }
}
