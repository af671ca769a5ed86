/*
 * Deals fixed damage to one randomly chosen character on the side opposite playerNo, for AI
 * players outside PvP. Process first adds a hit effect on the chosen target, then appends
 * DuelCalculator's damage executions for that card with AttackedType.Trigger.
 */
using Newtonsoft.Json;
using EvtaRel.Data;
using EvtaRel.Duel.Execution;
using System;
using System.Collections.Generic;

namespace EvtaRel.Duel.Action
{
    public class RandomEnemyDamageActionScript : DuelActionBase
    {
        /// <summary>
        /// Public field, so Json.NET serializes it by default even without JsonProperty.
        /// </summary>
        public readonly int damage;

        public RandomEnemyDamageActionScript(PlayerNo playerNo, int damage) : base(playerNo)
        {
            this.damage = damage;
        }

        public override bool Validate(Duel duel)
        {
            if (duel.DuelType.IsPvp())
                return false;

            if (duel.GetAIPlayer(playerNo) == null)
                return false;

            var slots = duel.Battlefield.GetCharacterSlots(playerNo.GetOppositePlayerNo());
            // Gives Process a non-empty list; with zero slots, Random.Next(0, 0) would return 0
            // and indexing slots[0] would throw.
            if (slots.Count <= 0)
                return false;

            return true;
        }

        public override List<IExecution> Process(Duel duel)
        {
            var executions = new List<IExecution>();

            var slots = duel.Battlefield.GetCharacterSlots(playerNo.GetOppositePlayerNo());
            var rand = new Random().Next(0, slots.Count);
            var slot = slots[rand];
            var character = slot.GetCharacter();
            executions.Add(new PlayCharacterHitEffect
                (new List<TargetInfo>() { new TargetInfo(character.Controller, slot.SlotEnum, character.CardId, character.Name) }));

            executions.AddRange(DuelCalculator.CreateDamageExecutions(
                duel, null, character.CardId, damage,
                true, AttackedType.Trigger, true));

            return executions;
        }
    }
}
