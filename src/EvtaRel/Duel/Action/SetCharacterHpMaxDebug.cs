/*
 * Debug action that sets the max HP of the character in a chosen slot. Validate checks that debug
 * use is enabled and that the slot holds a character. Process then emits a single
 * SetCharacterMaxHp execution for that character's card id. Being internal, the class can only be
 * created inside its own assembly.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

using EvtaRel.Data;
using EvtaRel.Duel.Execution;

namespace EvtaRel.Duel.Action
{
    internal class SetCharacterHpMaxDebug : DuelActionBase
    {
        [JsonProperty] private readonly int hp;
        [JsonProperty] private readonly SlotEnum slotEnum;
        public SetCharacterHpMaxDebug(PlayerNo playerNo, int hp, SlotEnum slotEnum) : base(playerNo) { this.hp = hp; this.slotEnum = slotEnum; }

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

            // The stored hp is passed through unchanged, with no range check in this class.
            executions.Add(new SetCharacterMaxHp(character.CardId, hp, false));
            
            return executions;
        }
    }
}
