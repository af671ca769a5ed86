/*
 * Recruits one character into the first qualifying slot from a candidate list, in duels that are
 * not scripted. Validate and Process use the same test for each slot: able to recruit, empty, and
 * holding more than zero resource. Process therefore picks the first slot that Validate would
 * accept. It then delegates to a DuelActionRecruitCharacterScript built from this action's fields
 * and returns that action's executions.
 */
using EvtaRel.Data;
using EvtaRel.Duel.Execution;
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace EvtaRel.Duel.Action
{
    public class RecruitCharacterByResourceSlot : DuelActionBase
    {
        [JsonProperty]
        public readonly string cardName;

        [JsonProperty(ItemConverterType = typeof(StringEnumConverter))]
        public readonly List<SlotEnum> slotEnums;

        /// <summary>
        /// The constructor always assigns this field, so the initializer of 1 only matches the
        /// parameter default.
        /// </summary>
        [JsonProperty]
        readonly int level = 1;

        [JsonProperty]
        readonly bool token;

        [JsonProperty]
        public readonly RecruitOption option;

        [JsonProperty]
        public readonly bool isAIAction;

        public RecruitCharacterByResourceSlot(PlayerNo playerNo, List<SlotEnum> slotEnums, string cardName, bool token, RecruitOption option = null, bool isAIAction = false, int level=1)
            : base(playerNo)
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
            if (duel.DuelType.IsScripted())
            {
                return false;
            }

            var card = duel.CardFactory.GetCardData(this.cardName);
            if (!card.cardType.IsCharacterCard())
            {
                return false;
            }


            var battlefield = duel.Battlefield;
            var canRecruit = false;
            // One qualifying slot is enough. For example, with slots X and Y where only Y has
            // resource, validation passes through Y.
            foreach (var slotEnum in slotEnums)
            {
                var slot = battlefield.GetSlot(slotEnum);
                var recruit = slot.AbleToRecruit();
                var empty = slot.GetCharacter() == null;
                var hasResource = slot.GetResource() > 0;
                if (recruit && empty && hasResource)
                {
                    canRecruit = true;
                    break;
                }
            }

            return canRecruit;
        }

        public override List<IExecution> Process(Duel duel)
        {
            var executions = new List<IExecution>();
            var battlefield = duel.Battlefield;
            // Slots are tried in list order, and only the first that qualifies is used.
            foreach (var slotEnum in slotEnums)
            {
                var slot = battlefield.GetSlot(slotEnum);
                var recruit = slot.AbleToRecruit();
                var empty = slot.GetCharacter() == null;
                var hasResource = slot.GetResource() > 0;
                if (recruit && empty && hasResource)
                {
                    var recruitOne = new DuelActionRecruitCharacterScript(
                        this.playerNo,
                        slotEnum,
                        this.cardName,
                        this.token,
                        this.option,
                        this.isAIAction,
                        this.level
                        );
                    // Only the inner action's Process is called, not its Validate. Its PvP and
                    // per-slot checks are therefore not applied here.
                    executions.AddRange(recruitOne.Process(duel));
                    break;
                }
            }
            return executions;
        }
    }
}
