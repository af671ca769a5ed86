/*
 * Outside PvP, applies a given condition to the character in one battlefield slot. Process
 * resolves the slot, takes the character's card id, and adds the executions that ConditionFactory
 * builds for that id and condition.
 */
using Newtonsoft.Json;

namespace EvtaRel.Duel.Action
{
    public class AddCharacterConditionScript : DuelActionBase
    {
        [JsonProperty] private readonly SlotEnum slotEnum;
        [JsonProperty] private readonly Condition condition;
        public AddCharacterConditionScript(PlayerNo playerNo, SlotEnum slotEnum, Condition condition) : base(playerNo) { this.slotEnum = slotEnum; this.condition = condition; }

        /// <summary>
        /// Only the duel type is checked here, so the script is rejected in PvP duels whatever the
        /// slot holds.
        /// </summary>
        public override bool Validate(global::EvtaRel.Duel.Duel duel)
        {
            return DuelTypeExtMethod.IsPvp(duel.DuelType) == false;
        }

        public override System.Collections.Generic.List<Execution.IExecution> Process(global::EvtaRel.Duel.Duel duel)
        {
            var executions = new System.Collections.Generic.List<Execution.IExecution>();
            Slot slot = duel.Battlefield.GetSlot(slotEnum);
            // Validate does not check that the slot is occupied. An empty slot yields no
            // executions.
            Character character = slot.GetCharacter();
            if (character == null)
            {
                return executions;
            }
            // The condition is attached by card id, not by slot, so it stays with this character.
            executions.AddRange(ConditionFactory.CreateSetConditionExecution(duel, character.CardId, condition));
            return executions;
        }
    }
}
