/*
 * A debug-only script that gives extra attack to one randomly chosen character on the opposing
 * side. Validate requires at least one occupied opponent slot. Process picks one of those slots at
 * random and emits attack enhancement executions for its character's card id.
 */
using Melvezo;
using Newtonsoft.Json;
using static Melvezo.RandomEx;

namespace EvtaRel.Duel.Action
{
    public class AddRandomOpponentCharacterAttackScript : DuelActionBase
    {
        /// <summary>
        /// The amount passed to CreateAttackEnhanceExecutions, such as 2 for a +2 boost.
        /// </summary>
        [JsonProperty] private readonly int additionalAttack;

        public AddRandomOpponentCharacterAttackScript(PlayerNo playerNo, int additionalAttack_)
            : base(playerNo)
        {
            additionalAttack = additionalAttack_;
        }

        public override bool Validate(global::EvtaRel.Duel.Duel duel)
        {
            if (duel.IsDebugUsable == false)
                return false;

            System.Collections.Generic.List<Slot> opponentSlotList = duel.Battlefield.GetCharacterSlots(playerNo.GetOppositePlayerNo());
            // Process indexes into this list, so this check keeps that lookup from running on an
            // empty list.
            if (opponentSlotList.IsEmpty())
                return false;

            return true;
        }

        public override System.Collections.Generic.List<Execution.IExecution> Process(global::EvtaRel.Duel.Duel duel)
        {
            var executions = new System.Collections.Generic.List<Execution.IExecution>();
            System.Collections.Generic.List<Slot> opponentSlotList = duel.Battlefield.GetCharacterSlots(playerNo.GetOppositePlayerNo());
            // With three opponent character slots, Count is 3 and the index is drawn from the
            // RandomEx helper imported statically from Melvezo.
            int randomIndex = Random.Next(opponentSlotList.Count);
            Slot randomSlot = opponentSlotList[randomIndex];
            Character character = randomSlot.GetCharacter();
            // The slot list comes from GetCharacterSlots, so the chosen slot is expected to hold a
            // character here.
            executions.AddRange(DuelCalculator.CreateAttackEnhanceExecutions(duel, character.CardId, additionalAttack, true));
            return executions;
        }
    }
}
