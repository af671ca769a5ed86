/*
 * Kinds of action log entry, from Recruit at 0 to Defeat at 6.
 */
using Sirenix.OdinInspector;

namespace EvtaRel.Duel
{
    public enum ActionLogType
    {
        Recruit,

        Move,

        ActionCard,

        Discard,

        AlloutAttack,

        KnockOut,

        Defeat,
    }
}
