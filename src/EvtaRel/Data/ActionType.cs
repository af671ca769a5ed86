/*
 * Lists every duel action kind by name as one flat enum of 141 members, from Damage at 0 to
 * EmptyAction at 140. No member has an explicit number, so each value is just its position.
 * Inserting or removing a member shifts every later value, which matters wherever these are kept
 * or compared as integers. Blank lines only group related members and never reset the count.
 */
using System;
using Sirenix.OdinInspector;

namespace EvtaRel.Data
{
    [Serializable]
    public enum ActionType
    {
        //Common
        Damage,
        /// <summary>
        /// Values follow declaration order: Damage above is 0, SplashDamage is 1, and so on up to
        /// MoveToSelectedSlot at 20.
        /// </summary>
        SplashDamage,
        RandomDamageEach,
        SplashRandomDamageEach,
        Condition,
        AreaCondition,
        SlotCondition,
        SetCharacterHpByRatio,
        DamageRandomHpByRatio,
        RemoveHandCard,
        TokenRecruit,
        GetRandomCardFromUsedPile,
        DamageNoKnockOut,
        PlayerCondition,
        RemoveAllAttackEnhance,
        SwapSlot,
        SwapSlotEachother,
        SwapSlotEachotherAndRandomDamageEach,
        AbsorbRandomHp,
        SwapController,
        MoveToSelectedSlot,

        /// <summary>
        /// This group continues at 21 after the blank line, so RandomReduceAttackEach at its end is
        /// 37.
        /// </summary>
        MirrorImageAndEnhanceStatus,
        BladeAction, //블레이드
        VenomAction, //베놈
        ForcePincerAttack, //Gwenpool
        MoveToRandomEmptySlot,
        RecruitOpponentLastUseCharacter,
        CopyUsedOpponentActionCard,
        KnockOut,
        AsgardianHerbalMedicine,
        StormAndEradicate,
        ChainLightning,
        ChainLightningEnemyTarget,
        CrossChainLightning,
        PunisherAction,
        GwenPoolAction,
        ReduceAttack,
        RandomReduceAttackEach,

        //Leader만 사용
        EnhanceHp,
        /// <summary>
        /// EnhanceHp above is 38 and EnhanceAttack is 39; the resource and slot groups below carry
        /// on from 40.
        /// </summary>
        EnhanceAttack,

        OccupyResourceByRatio,
        CombinedWillpower,
        SwapTwoSlot,
        GetResource,
        DestroyResource,

        LockSlot,
        KnockOutAndLockSlot,
        UnlockSlot,
        UnlockSlotAndHeal,
        MoveToRandomSlot,

        AddPlayerResource,
        AddPlayerResourceUsingProbability,
        AddPlayerResourceRandomCount,
        StealPlayerResourceUsingProbability,

        AbsorbingManAction,
        EveryTurnStartCondition,

        EnhaceHpAndAttackByCharacterCount,

        UltronAction,
        ShuffleResourceSlot,
        ChangeSlotResourceCount,
        DestroyerAction,

        SetCharacterHpAction,

        GoneTogether,

        TacticalRetrieval,
        CalamitousPortal,
        BeforeRecruit,
        AbsorbResourceAndEnhance,
        AbsorbResourceAndTransform,
        CheckAndTransform,
        DropCosmicCube,
        BattleLineAttackWinInBattleLine,

        RhinoAction,

        /// <summary>
        ///     반사
        /// </summary>
        Reflection,

        /// <summary>
        /// 칸 안의 캐릭터에게 공격을 반사한다.
        /// </summary>
        ReflectToOthers,

        /// <summary>
        ///     운동 에너지.
        /// </summary>
        KineticEnergy,

        /// <summary>
        ///     자비스
        /// </summary>
        VisionMove,

        /// <summary>
        /// Reflection, ReflectToOthers, KineticEnergy and VisionMove above take 72 to 75, so the
        /// two Mordo members are 76 and 77.
        /// </summary>
        MordoDamageSaveAction,
        MordoAction,

        /// <summary>
        /// 타겟 당한 회수만큼 대상의 공격력을 감소시킨다
        /// </summary>
        RandomDamageEachAndReduceAttack,

        DisapearCharacter,
        DivideDamage,

        ExcludeUsedCharacterCard,
        RemoveCharacterTrigger,
        RemoveCharacterTriggerAndDamage,
        ChangeHandCardCost,
        SplitCharacter,
        CombineCharacter,

        RecruiteTokenInEmptyBattlefield,

        MistyKnightAction,
        
        AfterRecruitCondition,
        NovaAction,
        RemoveHandActionCardsAndDraw,
        
        BattleLineTwice,

        ActionCardTaunt,

        NotChargedAfterBattleLineAttack,
        StormSummoning,
        BruceBanerAction,

        /// <summary>
        /// Poison is 97 here but 21 in CharacterFlag, so a numeric cast between the two enums lands
        /// on a different member.
        /// </summary>
        Poison,
        CreateTriggerEventCard,

        IncreasePlayerMaxResource,

        /// <summary>
        /// BattleLineTaunt is 100 here and 7 in PlayerFlag; ActionCardTaunt is 93 here and 8 there,
        /// so shared names do not mean shared values.
        /// </summary>
        BattleLineTaunt,

        BattleLineAttackDamageToTauntCharacter,
        
        RecruitCharacterFromHandLowerThanTargetHp,
        
        ChangeAttackAndHp,

        DisappearCharacterAndReturnResource,

        DistributedDamage,

        DropCosmicCubeAndNeighborAttackEnhance,
        DisappearCharacterAndRecruit,

        CallHulkbusterArmor,

        ChargeCharacter,
        JointAerialStrike,

        AbominationAttackEnhance,
        AbominationAction,

        DeathAction,

        GrandMasterAction,

        MoongirlAction,
        
        SendAreaToPresentation,
        
        GhostRiderAction,

        SetCharacterAttackAndHpByRatio,
        
        HelaAction,
        EnhanceAttackAndHp,
        
        ReduceAttackAndHp,
        
        InfinityGauntletAction,
        
        /// <summary>
        /// The leader skill members run from 123 to 135, and TheEternalFlame through FearOfDeath
        /// take 136 to 139.
        /// </summary>
        BlackPantherLeaderSkill,
        IronmanLeaderSkill,
        SpidermanLeaderSkill,
        BlackWidowLeaderSkill,
        
        HelaLeaderSkill,
        SurtLeaderSkill,
        YmirLeaderSkill,
        CaptainGalleniaLeaderSkill,
        ThorOdinsonLeaderSkill,
        VenomLeaderSkill,
        ThanosLeaderSkill,
        StarLordLeaderSkill,
        WaspLeaderSkill,
        TheEternalFlame,
        OdinForce,
        HeimdallsClairvoyance,
        FearOfDeath,
        /// <summary>
        /// EmptyAction is last at 140, so members added after it leave every existing value
        /// unchanged.
        /// </summary>
        EmptyAction
    }
}
