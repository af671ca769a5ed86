/*
 * Condition states, in order: Add at 0, Activate at 1, Remove at 2.
 */
using Sirenix.OdinInspector;

namespace EvtaRel.Duel
{
    public enum ConditionStatus
    {
        Add,
        Activate,
        Remove,
    }
}
