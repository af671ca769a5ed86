/*
 * Recruits a character card for an AI player into a random slot from slotEnums, leaving out the
 * slots that GetRecommendRecruitMatchingSlots returns for that card. Process registers a temporary
 * token for the card on duel.Clone() rather than on duel itself, then filters the remaining slots
 * against the real battlefield with the same rule as Validate. The recruit itself is done by
 * DuelActionRecruitCharacterScript on the original duel.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using EvtaRel.Duel.Execution;
using EvtaRel.Data;
using Melvezo;
using System.Collections.Generic;
using System;
using System.Linq;

namespace EvtaRel.Duel.Action
{
    public class RecruitCharacterByRandomWithoutBattleLine : DuelActionBase
    {
        [JsonProperty(ItemConverterType = typeof(StringEnumConverter))]
        public readonly List<SlotEnum> slotEnums;

        [JsonProperty]
        public readonly string cardName;

        [JsonProperty]
        public readonly RecruitOption option;

        [JsonProperty]
        public readonly bool isAIAction;

        [JsonProperty]
        readonly bool token;

        [JsonProperty]
        readonly int level = 1;

        public RecruitCharacterByRandomWithoutBattleLine(PlayerNo playerNo, List<SlotEnum> slotEnums, string cardName, bool token,
            RecruitOption option = null, bool isAIAction = false, int level = 1) : base(playerNo)
        {
            this.cardName = cardName;
            this.slotEnums = slotEnums;
            this.token = token;
            this.option = option;
            this.isAIAction = isAIAction;
            this.level = level;
        }

        /// <summary>
        /// Ignores the matching slots, so it can pass even when Process finds every usable slot
        /// excluded and returns no executions.
        /// </summary>
        public override bool Validate(Duel duel)
        {
            if (duel.DuelType.IsPvp())
                return false;

            if (duel.GetAIPlayer(playerNo) == null)
                return false;

            CardData cardData = duel.CardFactory.GetCardData(cardName);
            if (cardData.cardType.IsCharacterCard() == false)
                return false;

            var battleField = duel.Battlefield;
            bool result = true;
            foreach (var slotEnum in slotEnums)
            {
                Slot slot = battleField.GetSlot(slotEnum);
                bool ableToRecruit = isAIAction && !slot.AbleToRecruit();
                bool sameCharacter = slot.GetCharacter() != null;
                if (ableToRecruit || sameCharacter)
                    continue;

                result = false;
                break;
            }
            return result == false;
        }

        public override List<IExecution> Process(Duel duel)
        {
            var executions = new List<IExecution>();

            // Registering the token changes duel state, so it is done on the clone, which is
            // dropped once the matching slots have been read.
            Duel clone = duel.Clone() as Duel;
            var cardData = clone.CardFactory.GetCardData(cardName);
            var newTokenID = clone.GetNextTokenId(playerNo);
            // The token takes the card's name and cost and the clone's next token id, which gives
            // the calculator a card id to match slots for.
            var tempToken = new CardDesc(cardData.name, newTokenID, 1, playerNo, cardData.cost, true, false, false);
            var registeToken = new RegisterTokenCard(playerNo, tempToken);
            registeToken.Execute(clone);

            EnumDictionary<SlotEnum, int> matchingSlots = DuelCalculator.GetRecommendRecruitMatchingSlots(clone, playerNo, tempToken.CardId);
            List<SlotEnum> emptySlots = new List<SlotEnum>();
            foreach (var slotEnum in slotEnums)
            {
                // Matching slots are excluded first; occupancy is then checked on the real duel,
                // not the clone.
                if (matchingSlots.ContainsKey(slotEnum))
                    continue;
                Slot slot = duel.Battlefield.GetSlot(slotEnum);
                bool ableToRecruit = isAIAction && !slot.AbleToRecruit();
                bool sameCharacter = slot.GetCharacter() != null;
                if (ableToRecruit || sameCharacter)
                    continue;
                emptySlots.Add(slotEnum);
            }

            if (emptySlots.Count > 0)
            {
                var random = new Random();
                // Uniform pick: with three candidate slots, Next(3) returns 0, 1 or 2.
                var index = random.Next(emptySlots.Count);
                SlotEnum slotEnum = emptySlots[index];
                var recruitAction = new DuelActionRecruitCharacterScript(playerNo, slotEnum, cardName, token, option, isAIAction, level);
                return recruitAction.Process(duel);
            }

            return executions;
        }
    }
}
