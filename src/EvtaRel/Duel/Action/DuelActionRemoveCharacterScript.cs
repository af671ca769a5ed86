/*
 * Removes every battlefield character whose name matches, in scripted duels only. It either zeroes
 * the character's HP and records a trigger hit, or uses the shared removal path in DuelCalculator.
 * Validate needs at least one matching slot, and Process then acts on every match.
 */
#nullable enable

using System.Collections.Generic;
using EvtaRel.Duel.Execution;
using Newtonsoft.Json;

namespace EvtaRel.Duel.Action
{
    public class DuelActionRemoveCharacterScript : DuelActionBase
    {
        [JsonProperty]
        private readonly string characterName;

        [JsonProperty]
        private readonly bool isTrigger;
        public DuelActionRemoveCharacterScript(PlayerNo playerNo, string characterName, bool isTrigger) : base(playerNo) { this.characterName = characterName; this.isTrigger = isTrigger; }

        public override bool Validate(Duel duel)
        {
            // The empty branch lets scripted duels fall through to the slot check; every other
            // duel type is refused.
            if (duel.DuelType.IsScripted())
            {
            }
            else
            {
                return false;
            }
            
            var battlefield = duel.Battlefield;

            var slots = battlefield.FindSlots(characterName);
            if (slots.Count <= 0)
            {
                return false;
            }

            return true;
        }

        public override List<IExecution> Process(Duel duel)
        {
            var executions = new List<IExecution>();

            var battlefield = duel.Battlefield;
            var slots = battlefield.FindSlots(characterName);
            foreach (var slot in slots)
            {
                var character = slot.GetCharacter();
                // Trigger mode sets HP to 0 and stores an attacked result of type Trigger, which
                // carries 99999 among its values, instead of calling the removal helper.
                if (isTrigger)
                {
                    var result = new CharacterAttackedResult(AttackedType.Trigger, default(int?), 99999, false);
                    executions.Add(new SetCharacterHp(character.CardId, 0, 0, false, false));
                    executions.Add(new SetCharacterAttackedResult(character.CardId, result, playerNo));
                }
                else
                {
                    // Non-trigger mode hands every removal step to DuelCalculator with
                    // AttackedType.None.
                    executions.AddRange(DuelCalculator.CreateRemoveCharacterExecutions(
                        duel, character, playerNo, AttackedType.None));
                }
            }

            return executions;
        }
    }
}
