/*
 * Attack sources; None is last at 7, so the default value is Battle.
 */
using System;

namespace EvtaRel.Duel
{
    [Serializable]
    public enum AttackedType
    {
        Battle,
        EventCard,
        Trigger,
        Debuff,
        SlotDamage,
        Collision,
        LeaderSkill,
        None,
    }
}
