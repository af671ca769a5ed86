/*
 * Plays an event card from the acting player's hand. Validate checks phase, turn, a blocking flag,
 * presence in hand, availability, cost against resources, card type and trigger-specific
 * usability. Process does not repeat these checks; it builds an ordered list of executions:
 * payment, recorded cost, the card use itself (possibly through a leader skill) and history
 * records. IsSameAction lets AIActionRememberance recognise a repeat of this play.
 */
using System.Collections.Generic;
using EvtaRel.Data;
using EvtaRel.Duel.AI;
using EvtaRel.Duel.Execution;
using Newtonsoft.Json;

namespace EvtaRel.Duel.Action
{
    public class DuelActionUseActionCard : DuelActionBase, IDuelAIUsableAction
    {
        [JsonProperty]
        public readonly int cardId;
        [JsonProperty]
        public readonly SlotEnum? targetSlotEnum;
        [JsonConstructor]
        public DuelActionUseActionCard(PlayerNo playerNo, int cardID, SlotEnum? targetSlotEnum) : base(playerNo)
        {
            cardId = cardID;
            this.targetSlotEnum = targetSlotEnum;
        }

        public override bool Validate(Duel duel)
        {
            if (duel.Phase != Phase.MainPhase) return false;
            if (duel.TurnSide != playerNo) return false;
            Player player = duel.GetPlayer(playerNo);
            if (player.HasFlag(PlayerFlag.CanNotUseEventCard)) return false;
            var hand = player.GetHand();
            var cardDesc = hand.FindCardById(cardId);
            if (cardDesc == null) return false;
            if (!cardDesc.IsCardAvailable) return false;
            // Cost goes through GetCardCost, so its adjustments count, and a cost equal to current
            // resources is allowed.
            if (player.GetCardCost(cardDesc.CardCost) > player.ResourceCount) return false;
            var cardData = duel.CardFactory.GetCardData(cardDesc);
            if (cardData.cardType != CardType.EventCard) return false;
            CardDesc eventCard = duel.FindCardDesc(cardId);
            List<TriggerData> triggerDatas = duel.TriggerTable.GetTriggerDatas(eventCard.Name);
            // When the card's name has no trigger entry, this check is skipped and the card counts
            // as usable.
            if (triggerDatas != null && DuelCalculator.CheckEventCardUsable(duel, playerNo, targetSlotEnum, cardDesc.CardId, triggerDatas) == false) return false;
            return true;
        }

        public override List<IExecution> Process(Duel duel)
        {
            var executions = new List<IExecution>();
            var player = duel.GetPlayer(playerNo);
            var hand = player.GetHand();

            var cardDesc = hand.FindCardById(cardId);
            var cardCost = player.GetCardCost(cardDesc.CardCost);

            // With 5 resources and cost 3, the rest is normally 2 with a change of -3; here it is
            // 5 with 0.
            if (player.IgnoreConsumeResource)
                cardCost = 0;

            var restResourceCount = player.ResourceCount - cardCost;
            executions.Add(new SetPlayerResourceCount(playerNo, restResourceCount, -cardCost));
            executions.Add(new SetPlayerRecentUsedCardCost(playerNo, cardCost));
            bool reusable = DuelCalculator.IsActionCardReusable(duel, cardId);

            var leader = player.Leader;
            // A non-reusable card can be routed through this leader skill; its trigger executions
            // are added before any direct card use.
            if (!reusable && leader.CheckLeaderSkillUsable("WaspJanetVanDyne"))
            {
                // The skill target needs a slot, so an untargeted card defaults to Slot1; the
                // fallback UseActionCard still gets the original nullable target.
                var slotEnum = targetSlotEnum ?? SlotEnum.Slot1;
                var triggersExecutions =
                    TriggerProcessor.ProcessLeaderSkill(duel, playerNo, leader, new List<TargetInfo> { new TargetInfo(playerNo, slotEnum, cardDesc.CardId, cardDesc.Name) });

                executions.AddRange(triggersExecutions);
                bool addExecution = false;
                foreach (var execution in triggersExecutions)
                {
                    if (!(execution is TriggerExecution triggerExecution))
                        continue;

                    foreach (var triggerEffectExecution in triggerExecution.Executions)
                    {
                        if (triggerEffectExecution is UseActionCard actionCard)
                        {
                            addExecution = true;
                        }
                        // Only the first effect of each trigger is inspected; if it is a
                        // UseActionCard, the skill already plays the card and the fallback is
                        // skipped.
                        break;
                    }
                }

                if (!addExecution)
                {
                    executions.Add(new UseActionCard(playerNo, targetSlotEnum, cardDesc.CardId, false, true));
                }
            }
            else
            {
                executions.Add(new UseActionCard(playerNo, targetSlotEnum, cardDesc.CardId, reusable, true));
            }

            var cardData = duel.CardFactory.GetCardData(cardDesc);

            var history = new List<string>
            {
                "ActionCard",
                cardData.name
            };

            // History records come after the card-use executions and are keyed by the card data
            // name.
            executions.Add(new ActionRecord(playerNo, history, 1));
            executions.Add(new UseCardRecord(playerNo, UseCardEnum.ActionCard.ToString(), cardData.name));
            executions.Add(new ShowedCardRecord(playerNo, cardData.name, cardDesc.Level));

            return executions;
        }

        public bool IsSameAction(IDuelAIUsableAction action)
        {
            var duelAction = action as DuelActionUseActionCard;
            if (duelAction == null) return false;
            if (duelAction.playerNo != playerNo) return false;
            if (duelAction.cardId != cardId) return false;
            // Nullable comparison: two untargeted plays match, but an untargeted and a targeted
            // one do not.
            if (duelAction.targetSlotEnum != targetSlotEnum) return false;
            return true;
        }
    }
}
