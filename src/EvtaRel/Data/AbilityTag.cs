/*
 * Ability tags numbered by position, from None at 0 to Transform at 12; Etc sits at 7, not last.
 */
using System;
using Sirenix.OdinInspector;

namespace EvtaRel.Data
{
    [Serializable]
    public enum AbilityTag
    {
        None,
        AttackOnEntered,
        MultiAttackOnEntered,
        AttackOnTurnEnded,
        AbilityOnTurnEnded,
        DenialOnEntered,
        MultiDenialOnEntered,
        Etc,
        AttackOnKnockOut,
        AbilityOnKnockOut,
        EnhanceCharacter,
        CallReinforcement,
        Transform,
    }
}
