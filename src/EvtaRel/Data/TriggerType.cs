/*
 * Trigger moments by name, numbered in order from EndCombat at 0 to BeforeRecruit at 22, with no
 * explicit values.
 */
using System;
using Sirenix.OdinInspector;

namespace EvtaRel.Data
{
    [Serializable]
    public enum TriggerType
    {
        EndCombat,

        Attacked,
        KnockOut,

        AfterKnockout,
        AfterEnhanced,
        MoveCharacter,
        OnCharacterMoved,
        BeforeEventCard,
        EventCard,
        CharacterAblity,
        EnterTheBattlefield,
        ProcessTransform,
        AfterRecruit,
        DiscardCard,

        /// <summary>
        /// 매턴 시작시에 트리거
        /// </summary>
        OnTurnStart,

        OnBattleLine,

        BeforeBattleLineAttacked,
        AfterBattleLineAttack,
        AfterBattleLineAttacked,

        LeaderSkill,
        ConditionChanged,

        UIChanged,

        /// <summary>
        /// BeforeRecruit is 22 here but 65 in ActionType, so converting between the two enums by
        /// number would pick the wrong member.
        /// </summary>
        BeforeRecruit,
    }
}
