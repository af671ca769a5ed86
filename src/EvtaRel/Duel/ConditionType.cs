/*
 * Condition kinds: Normal is the default at 0, and Trap is 1.
 */
using System;

namespace EvtaRel.Duel
{
    [Serializable]
    public enum ConditionType
    {
        Normal,
        Trap,
    }
}
