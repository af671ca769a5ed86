/*
 * Debug-only action that takes the character out of a given slot. It either uses the normal
 * removal executions or, with isTrigger, sets its HP to zero and records a trigger-type attacked
 * result. Validate requires debug use to be enabled and the slot to hold a character. Process
 * relies on that check and reads the character without testing it again.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using EvtaRel.Data;

using EvtaRel.Duel.Execution;

namespace EvtaRel.Duel.Action
{
    public class DuelActionRemoveCharacterDebug : DuelActionBase
    {
        [JsonProperty] private readonly SlotEnum slotEnum;
        [JsonProperty] private readonly bool isTrigger;
        public DuelActionRemoveCharacterDebug(PlayerNo playerNo, SlotEnum slotEnum, bool isTrigger) : base(playerNo) { this.slotEnum = slotEnum; this.isTrigger = isTrigger; }
     
        public override bool Validate(Duel duel)
        {
            if (!duel.IsDebugUsable) return false;
            var battleField = duel.Battlefield;
            var slot = battleField.GetSlot(slotEnum);
            var character = slot.GetCharacter();
            if (character == null) return false;

            return true;
        }

        public override List<IExecution> Process(Duel duel)
        {     
            var executions = new List<IExecution>();

            var slot = duel.Battlefield.GetSlot(slotEnum);
            var character = slot.GetCharacter();

            // With isTrigger, no removal executions are built here. Current and max HP are set to
            // 0 first, and only then is the attacked result recorded against the acting player.
            if (isTrigger)
            {
                var attackedResult = new CharacterAttackedResult(AttackedType.Trigger, null, 99999, false);
                executions.Add(new SetCharacterHp(character.CardId, 0, 0, false, false));
                executions.Add(new SetCharacterAttackedResult(character.CardId, attackedResult, playerNo));
            }
            else
            {
                // Normal removal passes AttackedType.None and the acting player to the shared
                // removal builder.
                executions.AddRange(DuelCalculator.CreateRemoveCharacterExecutions(duel, character, playerNo, AttackedType.None));
            }

            return executions;
        }
    }
}
