/*
 * Recruits a character card for an AI player by letting the AI choose among candidate slots.
 * Validate and Process walk slotEnums with the same filter: a slot is skipped when it already
 * holds a character, or when isAIAction is set and the slot reports it cannot recruit. Process
 * wraps each remaining slot in a DuelActionRecruitCharacterScript, asks AICalculator for one, and
 * returns that action's executions. The two loops must stay in step, or Validate may accept a
 * board that Process cannot act on.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using EvtaRel.Duel.AI;
using EvtaRel.Duel.Execution;
using EvtaRel.Data;
using System.Collections.Generic;

namespace EvtaRel.Duel.Action
{
    public class DuelActionRecruitCharacterByAIScript : DuelActionBase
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

        public DuelActionRecruitCharacterByAIScript(PlayerNo playerNo, List<SlotEnum> slotEnums, string cardName, bool token,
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
            // Stays true while every slot is skipped, so an empty slotEnums list makes Validate
            // return false. Example: with slots [A, B], where A is occupied and B is empty, it
            // turns false at B and Validate returns true.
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
            var actions = new List<IDuelAction>();
            foreach (var slotEnum in slotEnums)
            {
                Slot slot = duel.Battlefield.GetSlot(slotEnum);
                bool ableToRecruit = isAIAction && !slot.AbleToRecruit();
                bool sameCharacter = slot.GetCharacter() != null;
                if (ableToRecruit || sameCharacter)
                    continue;
                actions.Add(new DuelActionRecruitCharacterScript(playerNo, slotEnum, cardName, token, option, isAIAction, level));
            }

            // The candidate list is passed by ref, and the chosen action's own Process builds the
            // returned executions; this relies on Validate having found at least one usable slot.
            var recommendedAction = AICalculator.CalculateAction(duel, playerNo, duel.GetAIPlayer(playerNo), ref actions);
            return recommendedAction.Process(duel);
        }
    }
}
