/*
 * Deals fixed damage to the characters standing on a listed set of slots, outside PvP. Process
 * walks the slot list in order and skips empty slots. When onlyPlayer is set, it also skips
 * characters controlled by anyone but the acting player. For each remaining character it appends
 * the damage executions the calculator builds.
 */
using EvtaRel.Duel.Execution;
using Newtonsoft.Json.Converters;
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace EvtaRel.Duel.Action
{
    public class DamageCharactersOnSlotsScript : DuelActionBase
    {
        /// <summary>
        /// Slot names are written as strings through StringEnumConverter when serialized.
        /// </summary>
        [JsonProperty(ItemConverterType = typeof(StringEnumConverter))]
        private readonly List<SlotEnum> slotEnums;
        
        [JsonProperty]
        private readonly int damage;
        
        [JsonProperty]
        private readonly bool onlyPlayer;
        
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
public DamageCharactersOnSlotsScript(PlayerNo playerNo, List<SlotEnum> slotEnums, int damage, bool onlyPlayer = false):  base(playerNo)
        {
            this.slotEnums = slotEnums;
            this.damage = damage;
            this.onlyPlayer = onlyPlayer;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
public override bool Validate(Duel duel)
        {
            return !duel.DuelType.IsPvp();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
public override List<IExecution> Process(Duel duel)
        {
            var executions = new List<IExecution>();
            
            // A slot listed twice is visited twice, so its character gets two sets of damage
            // executions.
            foreach(var slotEnum in slotEnums)
            {
                var slot = duel.Battlefield.GetSlot(slotEnum);
                var character = slot.GetCharacter();
                if (character == null)
                {
                    continue;
                }
                
                // With onlyPlayer false (the default), the controller is not checked and every
                // character on the listed slots is hit.
                if (onlyPlayer && character.Controller != this.playerNo)
                {
                    continue;
                }

                // No source card is passed (null), the stored damage is the attack point, and the
                // hit is tagged SlotDamage. For example, damage 3 over slots holding two
                // characters yields both characters' executions in slot order.
                executions.AddRange(DuelCalculator.CreateDamageExecutions(
                    duel,
                    null,
                    cardId: character.CardId,
                    attackPoint: damage,
                    true,
                    attackedType:AttackedType.SlotDamage));
            }
            return executions;
        }
    }
}
