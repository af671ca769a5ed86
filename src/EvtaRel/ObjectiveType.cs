using System;
using Sirenix.OdinInspector;

namespace EvtaRel
{
    /// <summary>
    /// Each comment names the stored record field the objective is checked against.
    /// </summary>
    [Serializable]
    public enum ObjectiveType 
    {
        // User
        CreateUser, // User.Level
        CheckAttendance, // User.Joined

        // Player
        LevelUpPlayer, // Player.Level
        LevelUpCard, // DeckCard.Level

        // DailyMission
        CompleteDailyMission, // DailyQuest.QuestIndex

        // DonateHistory
        DonateGuildCard, // DonateHistory.CardID

        // PaymentHistory
        BuyProduct, // PaymentHistory.PaymentProtocol
        BuyShopItem, // PaymentHistory.ShopItemIndex
        UseMoney, // PaymentHistory.Price

        // StageResultHistory
        WinStage, // StageResultHistory.IsVictory
        ClearStage, // StageResultHistory.IsFirstClear
        WinMode, // StageResultHistory.IsVictory, StageResultHistory.ModeTag
        WinModeWithLeader, // StageResultHistory.IsVictory, StageResultHistory.ModeTag, StageResultHistory.LeaderCardID
        WinWith, // StageResultHistory.IsVictory, StageResultHistory.CardList(CSV)
        FinishMode, // StageResultHistory.ModeTag

        // ArenaDuelHistory
        ReachArenaTier, // ArenaDuelHistory.Winner == 'Player2'

        UseCardRarity, // CharacterCard.Rarity
        UseCardType, // CharacterCard.TypeTag / EventCard.TypeTag
        UseCardCost, // Card 일부 필드

        // CharacterCard
        KnockOut, // CharacterCard.Knockout;
        AttackCharacter, // CharacterCard.AttackCharacter;
        LineAttack, // CharacterCard.LineAttack;
        AcquireResources, // CharacterCard.AcquireResources;

        // EventCard,
        ReplaceCard,

        // OpponentDeck
        AcquireLoot,
        Knockout,
        FinishAttackBy,
        CostPerUseCount,
        CardTypePerUseCount,
        CardRarityPerUseCount,
        UseCardWhoseCostIsN, // 사용한 카드의 코스트별 횟수 (key: cost)
    }
}
