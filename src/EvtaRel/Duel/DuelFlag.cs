using Newtonsoft.Json;

namespace EvtaRel.Duel
{
    /// <summary>
    /// Duel-wide switches serialized by name; many disable one UI or rule step for scripted duels.
    /// </summary>
    [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
    public enum DuelFlag
    {
        Player1Ready,
        Player2Ready,
        DuelStarted,
        CombatOccured,
        DisableCharacterMove,
        DisableEndPhase,
        DisableAutoDraw,
        DisableEndDuel,
        DisableTurnAnnouncement,
        DisableUseHand,
        DisableKO,
        DisableTurnSkipButton,

        DisableCardReplace,
        DisableCardSwap,
        DisableCardMark,

        DisableCharacterMoveAttackAIOnly,
        DisableLeaderKO,
        DisableTurnHud,
        DisableBattleLineExhaust,
        DisableExhaustReduceStat,
        DisableDetailCardPopup,
        /// <summary>
        /// Stops the slot recommendation effect on slots without the sweep effect while the battle
        /// line effect plays.
        /// </summary>
        DisableSlotRecommend, // 배틀라인 이펙트 나올때 배틀라인 소탕과 소탕 이펙트가 없는 슬롯에 슬롯 추천 이펙트가 나오는 것을 방지
        DisableLeaderInfo,

        /// <summary>
        /// Turns triggers off for the campaign scenario.
        /// </summary>
        CampaignDisableTrigger, /* 무한성단 시나리오용 트리거 비활성화 처리 */
        /// <summary>
        /// Raises the attack of every character on the player side by 5% in the campaign scenario.
        /// </summary>
        CampaignAllAttackByPlayer,      /* 무한성단 시나리오 시 플레이어측 모든 캐릭터 공격력 5% 증가 */
        /// <summary>
        /// Raises the attack of every character on the opponent side by 5% in the campaign
        /// scenario.
        /// </summary>
        CampaignAllAttackByOpponent,    /* 무한성단 시나리오 시 상대측 모든 캐릭터 공격력 5% 증가 */

        /// <summary>
        /// General flags kept for campaign scripts only.
        /// </summary>
        CampaignOnlyFlag1,
        CampaignOnlyFlag2,
        CampaignOnlyFlag3,
        CampaignOnlyFlag4,
        CampaignOnlyFlag5,
        CampaignOnlyFlag6,

        ShowBrief,

        /// <summary>
        /// Lets the Living Flame be used only once in a CampaignDuel.
        /// </summary>
        CampaignOnlyUsedLivingFlame, // 살아있는 불꽃은 CampaignDuel에서 한번만 사용될 수 있도록 하기 위한 Flag.
        CampaignOnlyUsedHeimdallsClairvoyance,

        /// <summary>
        /// Records that an advice prompt was already shown, so it is not shown twice.
        /// </summary>
        AlreadyAiPracticeAdvice,
        AlreadyAiPracticeAdvice2,
        AlreadyDiscardAdvice,

        UseSimpleAllOutAttack,

        UseCharacterFigureMask,

        DisableCharacterGaugeUI,

        WaitYieldCutscene,

        UseHandCardEffect,
        SimpleDrawCard,
        DisableCardDestroyEffect,

        DisableDiscardSound,
        DisableDrawSound,

        DisableDropResource,
        AlreadyDropResource,
        IsUserEndTurn,
        IsOponentEndTurn,
        player1_EnableBalanceBreak,
        player2_EnableBalanceBreak,
        UsedBalanceLifeForStagePlayer,
        UsedBalanceLifeForStageOpponent,
    }
}
