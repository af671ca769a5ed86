/*
 * Recruits a character card for an AI player into the first usable slot of slotEnums, so list
 * order is the priority. Validate and Process share one filter: a slot is skipped when it already
 * holds a character, or when isAIAction is set and the slot reports it cannot recruit. Process
 * passes the chosen slot to DuelActionRecruitCharacterScript and returns that action's executions
 * directly.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using EvtaRel.Duel.AI;
using EvtaRel.Duel.Execution;
using EvtaRel.Data;
using System.Collections.Generic;

namespace EvtaRel.Duel.Action
{
    public class RecruitCharacterByPriorityScript : DuelActionBase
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

        public RecruitCharacterByPriorityScript(PlayerNo playerNo, List<SlotEnum> slotEnums, string cardName, bool token,
            RecruitOption option = null, bool isAIAction = false, int level = 1) : base(playerNo)
        {
            this.cardName = cardName;
            this.slotEnums = slotEnums;
            this.token = token;
            this.option = option;
            this.isAIAction = isAIAction;
            this.level = level;
        }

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
            // Set false at the first usable slot; Validate returns its negation, so it passes only
            // if some slot is usable and fails for an empty list.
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
            // Example: with slotEnums [A, B, C], where A is occupied and B is empty, the card is
            // recruited at B and C is never checked.
            foreach (var slotEnum in slotEnums)
            {
                Slot slot = duel.Battlefield.GetSlot(slotEnum);
                bool ableToRecruit = isAIAction && !slot.AbleToRecruit();
                bool sameCharacter = slot.GetCharacter() != null;
                if (ableToRecruit || sameCharacter)
                    continue;

                var recruitAction = new DuelActionRecruitCharacterScript(playerNo, slotEnum, cardName, token, option, isAIAction, level);
                return recruitAction.Process(duel);
            }

            // Reached only when no slot passes the filter, so an empty list comes back and nothing
            // is recruited.
            return executions;
        }
    }
}
