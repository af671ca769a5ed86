/*
 * Records damage from attacks of one configured type so that it can be reflected later.
 * ProcessAttacked filters hits by attack type and, when an attacker is known, by which player
 * controls that attacker compared with the controller of the source card. A matching hit returns a
 * SetReflectionConditionValue execution carrying the attacker and the damage. ReflectDamage then
 * scales that saved damage by magnification as a percentage.
 */
using System;
using System.Collections.Generic;
using EvtaRel.Duel.Execution;
using Newtonsoft.Json;

namespace EvtaRel.Duel
{
    public class ReflectionCondition : Condition
    {
        [JsonProperty] private readonly AttackedType reflectType;
        [JsonProperty] private readonly int magnification;
        [JsonProperty] private readonly string targetSide;
        [JsonProperty] public readonly string ReflectTargetType;

        [JsonProperty]
        public int? AttackerId { get; set; }

        [JsonProperty]
        public int SavedDamage { get; set; }

        [JsonConstructor]
        public ReflectionCondition(int sourceCardId, int conditionId, AttackedType reflectType, int magnification,
            string targetSide, string reflectTargetType, int? attackerId = null, int savedDamage = 0) : base(sourceCardId, conditionId)
        {
            this.reflectType = reflectType;
            this.magnification = magnification;
            this.targetSide = targetSide;
            ReflectTargetType = reflectTargetType;
            AttackerId = attackerId;
            SavedDamage = savedDamage;
        }

        public override List<IExecution> ProcessAttacked(Duel duel, int id, int? attackerId, AttackedType attackedType, ref int damage)
        {
            var returnList = new List<IExecution>();
            if (attackedType == reflectType)
            {
                var registFlag = true;
                // With no attacker, or with targetSide "Both", the hit always registers. Otherwise
                // "My" requires the attacker's controller to match the source card's controller,
                // and any other value requires the opposite player.
                if (attackerId.HasValue && targetSide != "Both")
                {
                    var conditionTargetPlayer = duel.GetController(SourceCardId);
                    var targetPlayer = targetSide == "My"
                        ? conditionTargetPlayer
                        : conditionTargetPlayer.GetOppositePlayerNo();
                    var attachPlayer = duel.GetController(attackerId.Value);

                    if (targetPlayer != attachPlayer) registFlag = false;
                }

                if (registFlag)
                {
                    var savedDamage = damage;
                    // Damage itself is not changed here; its current value is only recorded,
                    // through an execution keyed by the holder id.
                    returnList.Add(new SetReflectionConditionValue(id, ConditionId, attackerId, savedDamage));
                }
            }

            return returnList;
        }

        public int ReflectDamage()
        {
            // magnification is read as a percent and the result is floored. For example, 250
            // damage at 30 gives 7500 * 0.01 = 75, and 333 at 50 gives 166.5, floored to 166.
            return (int)Math.Floor((SavedDamage * magnification) * 0.01m);
        }

        public override List<IExecution> ProcessRemoveTriggerCondition(Duel duel, int id)
        {
            var returnList = new List<IExecution>();
            returnList.AddRange(ConditionFactory.CreateRemoveConditionExecution(duel, id, this));
            return returnList;
        }

        public override object Clone()
        {
            // AttackerId and SavedDamage are passed through so that the clone keeps the recorded
            // hit.
            var conditionClone = new ReflectionCondition(SourceCardId, ConditionId, reflectType, magnification,
                targetSide, ReflectTargetType, AttackerId, SavedDamage);
            return conditionClone;
        }
    }
}
