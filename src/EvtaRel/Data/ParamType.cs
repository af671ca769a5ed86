/*
 * Parameter keys for an action, numbered by position with no gaps, from Damage at 0 to
 * ReflectTargetType at 59.
 */
using System;
using Sirenix.OdinInspector;

namespace EvtaRel.Data
{
    [Serializable]
    public enum ParamType
    {
        Damage,
        OpponentDamage,
        SplashDamage,
        AdditionalDamage,
        TargetCount,
        Condition,
        Duration,
        HpValue,
        Attack,
        AttackEnhance,
        /// <summary>
        /// Random ranges are split into separate Min and Max members: RandomMinAttackEnhance is 10
        /// and RandomMaxAttackEnhance is 11.
        /// </summary>
        RandomMinAttackEnhance,
        RandomMaxAttackEnhance,
        HpEnhance,
        RandomMinHpEnhance,
        RandomMaxHpEnhance,
        TokenName,
        Percent,
        Count,
        RandomMinCount,
        RandomMaxCount,
        LowerThanTargetAttack,
        HigherThanTargetAttack,
        LowerThanTargetHP,
        HigherThanTargetHP,
        LowerThanTargetCost,
        HigherThanTargetCost,
        TargetPlayer,
        RandomMinDamage,
        RandomMaxDamage,
        SplashRandomMinDamage,
        SplashRandomMaxDamage,
        BaseAttack,
        BaseLevel,
        BaseHp,
        Magnification,
        TargetProbability,
        HpRatio,
        AttackRatio,
        /// <summary>
        /// RamdomMinRatio is 38 and sits next to RandomMaxRatio at 39; lookups must use the name
        /// exactly as it is spelled.
        /// </summary>
        RamdomMinRatio,
        RandomMaxRatio,
        EngageResult,
        AttackedType,
        TransformTargetName,
        Reusable,
        MinCount,
        MaxCount,
        ModifyType,
        Disposable,
        DisposableAtThisSummon,
        SlotFlag,
        BattleLineType,
        HasBattleLog,
        TriggerEventCardName,
        /// <summary>
        /// RandomSeed is 53; inserting a key above it would renumber it and every key after it.
        /// </summary>
        RandomSeed,
        TurnEndAfterProcess,
        MustHaveThisTarget,
        TargetCurrentAlias,
        IsIncrease,
        DamageStatus,
        ReflectTargetType,
    }
}
