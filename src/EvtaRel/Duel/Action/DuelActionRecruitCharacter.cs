/*
 * Recruits a character card from the current player's hand into an empty battlefield slot during
 * the main phase. The action is also usable by the duel AI. Validate checks, in order: turn and
 * phase, that the card is in hand and available, that the slot is empty, and that the card is not
 * already on the battlefield. It then checks that the card is a character card and that the slot
 * does not forbid recruiting. Last, it checks cost and the slot lock after BeforeRecruit triggers
 * adjust them. Process charges the resources, emits the recruit and record executions, and may
 * boost AI-owned stats. Unless the duel disables it, Process then advances the phase.
 */
using Melvezo;
using EvtaRel.Data;
using Newtonsoft.Json;

namespace EvtaRel.Duel.Action
{
    public class DuelActionRecruitCharacter : DuelActionBase, IDuelAIUsableAction
    {
        [JsonProperty] public readonly int cardId;
        [JsonProperty] public readonly SlotEnum slotEnum;
        public DuelActionRecruitCharacter(PlayerNo playerNo, int cardId, SlotEnum slotEnum) : base(playerNo) { this.cardId = cardId; this.slotEnum = slotEnum; }

        /// <summary>
        /// Validate must pass before Process. Process skips the null and type checks and assumes
        /// the card is still in the hand.
        /// </summary>
        public override bool Validate(global::EvtaRel.Duel.Duel duel)
        {
            if (duel.Phase != Phase.MainPhase)
                return false;

            if (duel.TurnSide != playerNo)
                return false;

            Player player = duel.GetPlayer(playerNo);
            Hand hand = player.GetHand();
            CardDesc cardDesc = hand.FindCardById(cardId);
            if (cardDesc == null)
                return false;

            if (cardDesc.IsCardAvailable == false)
                return false;

            Battlefield battlefield = duel.Battlefield;

            Slot slot = battlefield.GetSlot(slotEnum);
            if (slot.GetCharacter() != null)
                return false;

            // Rejects a card id that already belongs to a character on the battlefield, even if
            // the target slot is empty.
            Character character = battlefield.FindCharacter(cardId);
            if (character != null)
                return false;

            CardData cardData = duel.CardFactory.GetCardData(cardDesc);
            if (cardData.cardType.IsCharacterCard() == false)
                return false;

            if (slot.Flags.Contains(SlotFlag.DisableRecruit))
                return false;

            // The lock starts from the slot flag, and BeforeRecruit triggers below may turn it on
            // or off.
            bool hasLock = slot.Flags.Contains(SlotFlag.LockedSlot);
            int cost = player.GetCardCost(cardDesc.CardCost);
            // The false argument is passed as is. A null result means the card has no trigger
            // data, and the base cost stays.
            System.Collections.Generic.List<TriggerData> datas = duel.TriggerTable.GetTriggerDatas(cardDesc.Name, false);
            if (datas != null)
            {
                foreach (TriggerData data in datas)
                {
                    // Only BeforeRecruit triggers change recruit cost or lock. Each one is applied
                    // in turn to the running cost, so changes stack in list order.
                    if (data.Trigger != TriggerType.BeforeRecruit)
                        continue;

                    cost = DuelCalculator.GetModifiedCardCost(duel, cardDesc, data, cost);
                    hasLock = DuelCalculator.GetModifiedRecruitLockSlot(cardDesc, data, hasLock);
                }
            }

            // Cost is compared with current resources. For example, a modified cost of 4 with 3
            // resources rejects the recruit.
            if (cost > player.ResourceCount)
                return false;

            if (hasLock)
                return false;

            return true;
        }

        public override System.Collections.Generic.List<Execution.IExecution> Process(global::EvtaRel.Duel.Duel duel)
        {
            var executions = new System.Collections.Generic.List<Execution.IExecution>();
            Player player = duel.GetPlayer(playerNo);
            Hand hand = player.GetHand();
            CardDesc cardDesc = hand.FindCardById(cardId);
            CardData cardData = duel.CardFactory.GetCardData(cardDesc);
            SlotEnum slotType = slotEnum;

            // The cost is worked out again the same way as in Validate, but without the lock,
            // which Validate already checked.
            int cost = player.GetCardCost(cardDesc.CardCost);
            System.Collections.Generic.List<TriggerData> datas = duel.TriggerTable.GetTriggerDatas(cardDesc.Name, false);
            if (datas != null)
            {
                foreach (TriggerData data in datas)
                {
                    if (data.Trigger != TriggerType.BeforeRecruit)
                        continue;

                    cost = DuelCalculator.GetModifiedCardCost(duel, cardDesc, data, cost);
                }
            }

            // Applied after trigger changes, so the charged amount and the recent used cost both
            // become 0.
            if (player.IgnoreConsumeResource)
                cost = 0;

            // Example: 5 resources and cost 3 leave 2, and the delta is -3.
            int restCost = player.ResourceCount - cost;
            executions.Add(new Execution.SetPlayerResourceCount(playerNo, restCost, -cost, -1, false));
            executions.Add(new Execution.SetPlayerRecentUsedCardCost(playerNo, cost));
            Battlefield battlefield = duel.Battlefield;
            Slot slot = battlefield.GetSlot(slotType);
            // The slot's resource is handed to the recruit execution along with the slot and card
            // id.
            Execution.RecruitCharacter execution = new Execution.RecruitCharacter(slotType, cardId, slot.GetResource());
            executions.Add(execution);

            System.Collections.Generic.List<string> args = new System.Collections.Generic.List<string> { "Recruit", cardData.name };
            // The action record, card use record and shown card record all use the card data name.
            executions.Add(new Execution.ActionRecord(playerNo, args, 1));
            executions.Add(new Execution.UseCardRecord(playerNo, UseCardEnum.CharacterCard.ToString(), cardData.name));
            executions.Add(new Execution.ShowedCardRecord(playerNo, cardData.name, cardDesc.Level));

            // Only applies when a nonzero AIPanelty is set and this player's AI is not disabled.
            if (duel.AIPanelty != 0 && duel.GetAIPlayer(playerNo).AIMode != AI.AIMode.Disable)
            {
                CardDesc cardDesc2 = hand.FindCardById(cardId);
                Character character = new Character(cardDesc2, cardData, duel.CardEnhanceTable.EnhanceTable);
                // The penalty is a percentage added to base stats and truncated. For example,
                // BaseHp 10 with AIPanelty 20 gives 10 + 2 = 12. BaseAttack 3 gives 3 + (int)0.6 =
                // 3. A negative penalty lowers the stats.
                int maxHp = character.BaseHp + (int)(character.BaseHp * duel.AIPanelty / 100.0f);
                int atk = character.BaseAttack + (int)(character.BaseAttack * duel.AIPanelty / 100.0f);
                // overrideCurrentHp also sets current HP to the new maximum.
                executions.Add(new Execution.SetCharacterBaseHp(cardId, maxHp, overrideCurrentHp: true));
                executions.Add(new Execution.SetCharacterBaseAtk(cardId, atk));
            }

            // A successful recruit ends the main phase by moving to the next phase. It also clears
            // the TurnTimeout flag, unless DuelFlag.DisableEndPhase is set.
            if (!duel.HasFlag(DuelFlag.DisableEndPhase))
            {
                executions.Add(new Execution.SetPhase(playerNo, duel.Phase.GetNextPhase()));
                executions.Add(new Execution.ResetPlayerFlag(playerNo, PlayerFlag.TurnTimeout));
            }

            return executions;
        }

        /// <summary>
        /// Two recruit actions count as the same when their player, card id and target slot all
        /// match. Any other action type never matches.
        /// </summary>
        public bool IsSameAction(IDuelAIUsableAction action)
        {
            var recruit = action as DuelActionRecruitCharacter;
            if (recruit == null)
                return false;

            if (recruit.playerNo != playerNo)
                return false;

            if (recruit.cardId != cardId)
                return false;

            if (recruit.slotEnum != slotEnum)
                return false;

            return true;
        }
    }
}
