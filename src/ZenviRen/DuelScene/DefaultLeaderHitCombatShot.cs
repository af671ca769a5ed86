/*
 * Queues one leader-hit message at the current duration, naming the defending player and whether
 * this attack is final.
 */
using ZenviRen.Presentation;

namespace ZenviRen.DuelScene
{
    public class DefaultLeaderHitCombatShot : PresentationShotBase
    {
        public DefaultLeaderHitCombatShot(CombatTargetData defender, bool isFinalAttack)
        {
            messages.Add(duration, new HitLeaderMessage { Player = defender.PlayerNo, FinalAttack = isFinalAttack });
        }

    }
}
