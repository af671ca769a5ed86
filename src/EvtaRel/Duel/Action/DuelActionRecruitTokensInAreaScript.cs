/*
 * Summons count copies of a named character card as tokens into randomly chosen free slots from a
 * given list, in non-PvP duels. Validate counts usable slots with the same rule Process uses to
 * collect them, so Process relies on Validate having passed first. Process first queues one
 * RegisterTokenCard per token. Then, for each token, it queues a recruit step, any stat and flag
 * overrides from the RecruitOption, and an ActionRecord. An AI-issued action also queues a move to
 * the next phase unless the duel flag DisableEndPhase is set.
 */
#nullable enable

using System;
using System.Collections.Generic;
using EvtaRel.Data;
using EvtaRel.Duel.Execution;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace EvtaRel.Duel.Action
{
    class DuelActionRecruitTokensInAreaScript : DuelActionBase
    {
        [JsonProperty]
        private readonly string cardName;

        /// <summary>
        /// Candidate slots; their order does not matter, because Process picks among the free ones
        /// at random.
        /// </summary>
        [JsonProperty(ItemConverterType = typeof(StringEnumConverter))]
        private readonly List<SlotEnum> slotEnums;

        [JsonProperty]
        private readonly RecruitOption option;

        [JsonProperty]
        private readonly int count;

        /// <summary>
        /// When true, a slot that reports it cannot recruit is skipped as well, and Process ends
        /// with a phase change.
        /// </summary>
        [JsonProperty]
        private readonly bool isAIAction;

        [JsonConstructor]
        public DuelActionRecruitTokensInAreaScript(PlayerNo playerNo, List<SlotEnum> slotEnums, string cardName, int count, RecruitOption option = null, bool isAIAction = false) : base(playerNo)
        {
            this.cardName = cardName;
            this.slotEnums = slotEnums;
            this.count = count;
            this.option = option;
            this.isAIAction = isAIAction;
        }

        public override bool Validate(Duel duel)
        {
            EvtaRel.Data.CardData cardData;

            // PvP duels always reject this action; otherwise the card data is looked up by name so
            // the character-type check below can run.
            if (!duel.DuelType.IsPvp())
            {
                cardData = duel.CardFactory.GetCardData(cardName);
            }
            else
            {
                return false;
            }

            if (!cardData.cardType.IsCharacterCard())
            {
                return false;
            }
            
            var battlefield = duel.Battlefield;
            var total = 0;

            foreach (var slotEnum in slotEnums)
            {
                var slot = battlefield.GetSlot(slotEnum);
                // Only AI actions consult AbleToRecruit; for other callers a slot counts as free
                // whenever it holds no character. Example: slots A, B and C with B occupied and
                // count 2 give total 2, so the action is valid.
                var isEmptySlot = isAIAction ? !slot.AbleToRecruit() : false;
                var isCardExist = slot.GetCharacter() != null;
                if (isEmptySlot || isCardExist)
                {
                    continue;
                }

                total += 1;
            }

            return total >= count;
        }

        public override List<IExecution> Process(Duel duel)
        {
            var executions = new List<IExecution>();
            var cardDescs = new List<CardDesc>(count);
            for (var i = 0; i < count; i++)
            {
                // Each token takes a fresh id from GetNextTokenId, so tokens never share a card id
                // within one call.
                var cardId = duel.GetNextTokenId(playerNo);
                var cardData = duel.CardFactory.GetCardData(cardName);
                var cardDesc = new CardDesc(cardName, cardId, 1, playerNo, cardData.cost, true, false, false);
                executions.Add(new RegisterTokenCard(playerNo, cardDesc));
                cardDescs.Add(cardDesc);
            }

            // Rebuilds the free-slot list with the same rule as Validate. If fewer than count
            // slots were free, the list runs out and indexing it throws, so Validate must pass
            // first.
            var empties = new List<SlotEnum>();
            foreach (var slotEnum in slotEnums)
            {
                var slot = duel.Battlefield.GetSlot(slotEnum);
                var isEmptySlot = isAIAction ? !slot.AbleToRecruit() : false;
                var isCardExist = slot.GetCharacter() != null;
                if (isEmptySlot || isCardExist)
                {
                    continue;
                }

                empties.Add(slotEnum);
            }

            for (var i = 0; i < count; i++)
            {
                // Picks uniformly among the remaining free slots, and RemoveAt below stops two
                // tokens from landing in one slot. With empties A and C, the first token takes one
                // of them at random and the second token takes the other.
                var nextSlotIndex = new Random().Next(0, empties.Count);
                var nextSlot = empties[nextSlotIndex];
                
                if (option != null)
                {
                    // Token i from the first loop is paired with the slot chosen here, so both
                    // loops must run count times.
                    executions.Add(new RecruitCharacterScript(nextSlot, cardDescs[i].CardId, option.IsQuickRecruit, option.WaveOrder));

                    if (option.Hp != null)
                    {
                        executions.Add(new SetCharacterBaseHp(cardDescs[i].CardId, option.Hp.GetValueOrDefault(), true));
                    }
                    if (option.BaseAtk != null)
                    {
                        executions.Add(new SetCharacterBaseAtk(cardDescs[i].CardId, option.BaseAtk.GetValueOrDefault()));
                    }
                    if (option.FlagList != null)
                    {
                        foreach (var flag in option.FlagList)
                        {
                            executions.Add(new SetCharacterFlag(cardDescs[i].CardId, flag, true));
                        }
                    }
                    // The option itself is also stored on the slot, after the per-card overrides.
                    executions.Add(new SetRecruitOption(nextSlot, option, true));
                }
                else
                {
                    executions.Add(new RecruitCharacterScript(nextSlot, cardDescs[i].CardId, false, WaveOrder.None));
                }

                var recordList = new List<string>() { "Recruit", cardName };
                executions.Add(new ActionRecord(playerNo, recordList, 1));
                
                empties.RemoveAt(nextSlotIndex);
            }

            // The phase advance comes last, after every recruit and record for this action.
            if (isAIAction && !duel.HasFlag(DuelFlag.DisableEndPhase))
            {
                executions.Add(new SetPhase(playerNo, duel.Phase.GetNextPhase()));
            }

            return executions;
        }
    }
}
