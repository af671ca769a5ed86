/*
 * Builds the three recruit actions used outside PvP duels. Each one checks the duel in Validate.
 * Process does not change the duel; it returns an ordered list of executions built from the
 * current state. DuelActionRecruitCharacterScript puts a character on a slot at once, using a
 * named card from the library or hand, or a new token if none is found. The two notice actions
 * instead place a NoticeSlotCondition on a slot, one from a card in hand and one from a new token.
 * Both notice actions move to another empty slot when the requested slot is already occupied.
 */
using EvtaRel.Data;
using EvtaRel.Duel.Execution;
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace EvtaRel.Duel.Action
{
    /// <summary>
    /// Recruits a character by card name straight into one slot. It applies any RecruitOption
    /// overrides and records the action.
    /// </summary>
    public class DuelActionRecruitCharacterScript : DuelActionBase
    {
        [JsonProperty]
        public readonly string cardName;

        [JsonProperty]
        public readonly SlotEnum slotEnum;

        /// <summary>
        /// When true, the library and hand are not searched, and a token is always created.
        /// </summary>
        [JsonProperty]
        readonly bool token;

        [JsonProperty]
        public readonly RecruitOption option;

        [JsonProperty]
        public readonly bool isAIAction;

        /// <summary>
        /// Used only when a token is created. Values of zero or below become level 1.
        /// </summary>
        [JsonProperty]
        readonly int level;
        public DuelActionRecruitCharacterScript(PlayerNo playerNo, SlotEnum slotEnum, string cardName, bool token, RecruitOption option, bool isAIAction, int level) : base(playerNo) { this.slotEnum = slotEnum; this.cardName = cardName; this.token = token; this.option = option; this.isAIAction = isAIAction; this.level = level; }

        public override bool Validate(Duel duel)
        {
            var card = duel.CardFactory.GetCardData(this.cardName);
            if (!card.cardType.IsCharacterCard())
            {
                return false;
            }

            var battlefield = duel.Battlefield;
            var slot = battlefield.GetSlot(this.slotEnum);
            // Slot readiness is checked only for AI actions. Other requests only need the slot to
            // be empty.
            if (isAIAction)
            {
                if (!slot.AbleToRecruit())
                {
                    return false;
                }
            }

            // PvP duels are rejected whatever the slot state.
            if(duel.DuelType.IsPvp())
            {
                return false;
            }

            return slot.GetCharacter() == null;
        }

        public override List<IExecution> Process(Duel duel)
        {
            var executions = new List<IExecution>();

            CardDesc card = null;
            // The library is searched before the hand, so a name found in both resolves to the
            // library copy.
            if (!this.token)
            {
                var player = duel.GetPlayer(this.playerNo);
                var library = player.GetLibrary();
                card = library.FindCardByName(this.cardName);
                if (card == null)
                {
                    var hand = player.GetHand();
                    card = hand.FindCardByName(this.cardName);
                }
            }

            // Reached when token is true or the name was in neither zone. For example, level 0
            // gives a level-1 token and level 3 stays 3; the cost always comes from the card data.
            if (card == null)
            {
                int cardId = duel.GetNextTokenId(this.playerNo);

                var tokenLevel = level;
                if(tokenLevel <= 0) { tokenLevel = 1; }

                var cardData = duel.CardFactory.GetCardData(cardName);

                card = new CardDesc(cardName, cardId, tokenLevel, this.playerNo, cardData.cost, isToken : true);
                // This registration comes before the recruit execution that uses the same CardId.
                executions.Add(new RegisterTokenCard(this.playerNo, card));
            }


            // With an option, the recruit uses its quick-recruit and wave-order settings. Hp,
            // BaseAtk and FlagList are applied only when they are non-null.
            if (this.option != null)
            {
                executions.Add(new RecruitCharacterScript(this.slotEnum, card.CardId, this.option.IsQuickRecruit, this.option.WaveOrder));
                if (this.option.Hp != null)
                {
                    executions.Add(new SetCharacterBaseHp(card.CardId, this.option.Hp.GetValueOrDefault(), true));
                }

                if (this.option.BaseAtk != null)
                {
                    executions.Add(new SetCharacterBaseAtk(card.CardId, this.option.BaseAtk.GetValueOrDefault()));
                }

                if (this.option.FlagList != null)
                {
                    foreach (var flag in this.option.FlagList)
                    {
                        executions.Add(new SetCharacterFlag(card.CardId, flag, true));
                    }
                }

                executions.Add(new SetRecruitOption(this.slotEnum, this.option, true));
            }
            else
            {
                // Without an option, this is a plain recruit: not quick, with WaveOrder.None.
                executions.Add(new RecruitCharacterScript(this.slotEnum, card.CardId, false, WaveOrder.None));
            }

            // AI recruits record the last used action and an action log for the current turn.
            // Other recruits clear both leader-ability processing flags on the card instead.
            if (this.isAIAction)
            {
                var lastUsedAction = new LastUsedAction(LastUsedActionType.Recruit, card.CardId);
                executions.Add(new SetPlayerLastUsedAction(this.playerNo, lastUsedAction));
                var actionLog = new RecruitActionLog(duel.Turn, card.CardId, this.slotEnum);
                executions.Add(new AddActionLog(this.playerNo, actionLog));
            }
            else
            {
                executions.Add(new UnsetCharacterFlag(card.CardId, CharacterFlag.ProcessMyLeaderAbility));
                executions.Add(new UnsetCharacterFlag(card.CardId, CharacterFlag.ProcessOpponentLeaderAbility));
            }

            // Every recruit adds one ActionRecord made of "Recruit" and the card name, with a
            // count of 1.
            executions.Add(
                new ActionRecord(
                    this.playerNo,
                    new List<string> { "Recruit", this.cardName },
                    1)
                );

            // The tag must equal "Alliance" exactly. The count passed is always 1, because the
            // list holds only this card's id.
            if (this.option != null && this.option.Tag == "Alliance")
            {
                executions.Add(
                    new CombatRecord(
                        this.playerNo,
                        new List<string> { "Alliance" },
                        new List<string> { card.CardId.ToString() }.Count,
                        new List<string> { card.CardId.ToString() }
                    )
                );
            }

            // Only AI recruits advance the phase, and only when the duel lacks DisableEndPhase.
            if(this.isAIAction && !duel.HasFlag(DuelFlag.DisableEndPhase))
            {
                executions.Add(new SetPhase(this.playerNo, duel.Phase.GetNextPhase()));
            }

            return executions;
        }
    }

    /// <summary>
    /// Puts a recruit notice on a slot for a card in the player's hand, then discards that card and
    /// advances the phase.
    /// </summary>
    public class RecruitNoticeByHandScript : DuelActionBase
    {
        [JsonProperty]
        readonly int cardId;

        [JsonProperty]
        readonly SlotEnum slotEnum;

        [JsonProperty]
        readonly int duration;

        [JsonProperty]
        readonly RecruitOption option;
        public RecruitNoticeByHandScript(PlayerNo playerNo, SlotEnum slotEnum, int cardId, int duration, RecruitOption option) : base(playerNo) { this.slotEnum = slotEnum; this.cardId = cardId; this.duration = duration; this.option = option; }

        /// <summary>
        /// An occupied slot does not fail validation; Process looks for another slot in that case.
        /// </summary>
        public override bool Validate(Duel duel)
        {
            var player = duel.GetPlayer(this.playerNo);
            var hand = player.GetHand();
            var card = hand.FindCardById(this.cardId);
            if(card == null)
            {
                return false;
            }

            var cardData = duel.CardFactory.GetCardData(card);
            if (!cardData.cardType.IsCharacterCard())
            {
                return false;
            }

            if (duel.DuelType.IsPvp())
            {
                return false;
            }

            var battlefield = duel.Battlefield;
            var slot = battlefield.GetSlot(this.slotEnum);
            if (slot.Flags.Contains(SlotFlag.DisableRecruit))
            {
                return false;
            }

            return true;
        }

        public override List<IExecution> Process(Duel duel)
        {
            var executions = new List<IExecution>();

            var newSlotEnum = this.slotEnum;
            var battlefield = duel.Battlefield;
            var originSlot = battlefield.GetSlot(this.slotEnum);
            var character = originSlot.GetCharacter();

            // When the requested slot holds a character, the loop keeps the first empty,
            // recruit-enabled slot that neighbours it. If none neighbours it, the last empty slot
            // in the list is kept. For example, with empty slots A, B and C where only B is a
            // neighbour, the result is B; with no neighbour, it is C.
            if (character != null)
            {
                var ableRecruitSolts = battlefield.GetEmptySlotsWithOutFlag(SlotFlag.DisableRecruit);
                foreach (var slot in ableRecruitSolts)
                {
                    newSlotEnum = slot.SlotEnum;
                    if(Slot.IsNeighborSlot(originSlot, slot))
                    {
                        break;
                    }
                }

                // With no usable slot, an empty list is returned, so no condition is set, no card
                // is discarded and the phase does not change.
                if(ableRecruitSolts.Count == 0)
                {
                    return executions;
                }
            }

            // The condition id is registered before the condition that carries it is attached.
            var conditionId = duel.GetNextConditionId();
            executions.Add(new RegisterConditionId(conditionId));

            {
                var player = duel.GetPlayer(this.playerNo);
                var hand = player.GetHand();
                var card = hand.FindCardById(this.cardId);
                var condition = new NoticeSlotCondition(this.cardId, conditionId, this.duration, card, this.option, this.playerNo);
                executions.Add(new SetSlotCondition(newSlotEnum, condition));
                // The condition's own follow-up executions come after the condition is attached to
                // newSlotEnum.
                executions.AddRange(condition.ProcessAddCondition(duel, newSlotEnum));
                executions.Add(new UpdateNoticeCount(this.playerNo, newSlotEnum, conditionId, this.duration, card, this.option));
                if(this.option != null)
                {
                    executions.Add(new SetRecruitOption(this.slotEnum, this.option));
                }

                // The hand card is discarded only after the notice is in place, and then the turn
                // moves to the next phase.
                executions.Add(new DiscardCard(this.playerNo, new List<int> { card.CardId }));
                executions.Add(new SetPhase(this.playerNo, duel.Phase.GetNextPhase()));
            }

            return executions;
        }
    }

    /// <summary>
    /// Works like the hand-based notice, but the card is a new level-1 token made from the card
    /// name.
    /// </summary>
    public class RecruitNoticeScript : DuelActionBase
    {
        [JsonProperty]
        readonly string cardName;

        [JsonProperty]
        readonly SlotEnum slotEnum;

        [JsonProperty]
        readonly int duration;

        [JsonProperty]
        readonly RecruitOption option;
        public RecruitNoticeScript(PlayerNo playerNo, string cardName, SlotEnum slotEnum, int duration, RecruitOption option) : base(playerNo) { this.cardName = cardName; this.slotEnum = slotEnum; this.duration = duration; this.option = option; }

        public override bool Validate(Duel duel)
        {
            var card = duel.CardFactory.GetCardData(this.cardName);
            if(!card.cardType.IsCharacterCard())
            {
                return false;
            }

            if(duel.DuelType.IsPvp())
            {
                return false;
            }

            var battlefield = duel.Battlefield;
            var slot = battlefield.GetSlot(this.slotEnum);
            if(slot.Flags.Contains(SlotFlag.DisableRecruit))
            {
                return false;
            }

            return true;
        }

        public override List<IExecution> Process(Duel duel)
        {
            var executions = new List<IExecution>();

            var newSlotEnum = this.slotEnum;
            var battlefield = duel.Battlefield;
            var originSlot = battlefield.GetSlot(this.slotEnum);
            var character = originSlot.GetCharacter();

            if (character != null)
            {
                var ableRecruitSolts = battlefield.GetEmptySlotsWithOutFlag(SlotFlag.DisableRecruit);
                foreach (var slot in ableRecruitSolts)
                {
                    newSlotEnum = slot.SlotEnum;
                    if(Slot.IsNeighborSlot(originSlot, slot))
                    {
                        break;
                    }
                }

                if(ableRecruitSolts.Count == 0)
                {
                    return executions;
                }
            }

            var conditionId = duel.GetNextConditionId();
            executions.Add(new RegisterConditionId(conditionId));

            {
                var tokenId = duel.GetNextTokenId(this.playerNo);
                var cardData = duel.CardFactory.GetCardData(cardName);
                // The token id serves as both the card id and the notice's card reference.
                var card = new CardDesc(cardName, tokenId, 1, this.playerNo, cardData.cost, isToken: true);
                var condition = new NoticeSlotCondition(tokenId, conditionId, this.duration, card, this.option, this.playerNo);
                executions.Add(new SetSlotCondition(newSlotEnum, condition));
                executions.AddRange(condition.ProcessAddCondition(duel, newSlotEnum));
                executions.Add(new UpdateNoticeCount(this.playerNo, newSlotEnum, conditionId, this.duration, card, this.option));
                if (this.option != null)
                {
                    executions.Add(new SetRecruitOption(this.slotEnum, this.option));
                }

                // Unlike the hand version, nothing is discarded and the phase is not advanced.
                return executions;
            }
        }
    }
}
