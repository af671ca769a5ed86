/*
 * Clears listed flags on the character in one battlefield slot, outside PvP only: Validate rejects
 * PvP duels and empty slots, and Process queues one SetCharacterFlag with false per list entry
 * against that character's card ID.
 */
using System.Collections.Generic;
using EvtaRel.Duel.Execution;
using Newtonsoft.Json;


namespace EvtaRel.Duel.Action
{
    public class UnsetCharacterFlagScript : DuelActionBase
    {
        [JsonProperty] private readonly SlotEnum slotEnum;
        [JsonProperty] private readonly List<CharacterFlag> FlagList;

        [JsonConstructor]
        public UnsetCharacterFlagScript(PlayerNo playerNo, SlotEnum slotEnum, List<CharacterFlag> FlagList) :
            base(
                playerNo)
        {
            this.slotEnum = slotEnum;
            this.FlagList = FlagList;
        }

        public override bool Validate(Duel duel)
        {
            if (duel.DuelType.IsPvp())
                return false; // VSモードでは使用不可

            var battlefield = duel.Battlefield;
            var slot = battlefield.GetSlot(slotEnum);
            if (slot.GetCharacter() == null)
                return false;

            return true;
        }


        public override List<IExecution> Process(Duel duel)
        {
            List<IExecution> executions = new List<IExecution>();
            var battlefield = duel.Battlefield;
            var slot = battlefield.GetSlot(slotEnum);
            var character = slot.GetCharacter();

            // Process relies on Validate having found a character; an empty FlagList queues
            // nothing and a repeated flag queues a repeated execution.
            foreach (var flag in FlagList)
                executions.Add(new SetCharacterFlag(character.CardId, flag, false));

            return executions;
        }
    }
}
