/*
 * Gives a chance to block an attack of one configured AttackedType. The caller supplies the attack
 * details and reads the out flag to learn whether the attack was stopped. When a block succeeds,
 * the returned list also holds an Activate trigger for the condition. The condition removes itself
 * only when the removal trigger names its own source card.
 */
using System.Collections.Generic;
using EvtaRel.Duel.Execution;
using Newtonsoft.Json;
namespace EvtaRel.Duel {

    public partial class BlockAttackCondition : Condition {

        private readonly AttackedType blockAttackedType;
        private readonly string blockSide;
        private readonly int probability;
        public BlockAttackCondition(int sourceCardId, int conditionId, AttackedType blockAttackedType, string blockSide, int probability) : base(sourceCardId, conditionId, null) { this.blockAttackedType = blockAttackedType; this.blockSide = blockSide; this.probability = probability; }

        /// <summary>
        /// isBlocked is set to false first, so every early return reports "not blocked" along with
        /// an empty list.
        /// </summary>
        public List<IExecution> ProcessBlockAttack(Duel duel, int attackerId, int targetId, AttackedType attackedType, out bool isBlocked) {
            var exes = new List<IExecution>();

            isBlocked = false;

            if (attackedType != blockAttackedType) {
                return exes;
            }

            var isSameSide = false;

            // "Both" skips the side check. "My" matches the source card's controller. Any other
            // string matches the opposite player.
            if (blockSide == "Both") {
                isSameSide = true;
            } else {
                var sourceController = duel.GetController(SourceCardId);
                // The side test uses the attacker's controller, not the controller of targetId.
                var targetController = duel.GetController(attackerId);

                var side = (blockSide == "My") ? sourceController : sourceController.GetOppositePlayerNo();
                if (side == targetController) {
                    isSameSide = true;
                }
            }

            if (!isSameSide) {
                return exes;
            }

            // The roll happens only after both the type filter and the side filter pass, so
            // attacks that fail a filter never use up a random draw.
            isBlocked = DuelCalculator.CalculateRandomByProbability(probability);
            if (isBlocked) {
                exes.Add(ConditionFactory.CreateConditionTriggerExecution(duel, SourceCardId, ConditionId, targetId, ConditionStatus.Activate));
            }

            return exes;
        }

        /// <summary>
        /// Removal triggers for other ids are ignored, and an empty list is returned for them.
        /// </summary>
        public override List<IExecution> ProcessRemoveTriggerCondition(Duel duel, int id) {
            var exes = new List<IExecution>();
            if (id == SourceCardId) {
                exes.AddRange(ConditionFactory.CreateRemoveConditionExecution(duel, id, this));
            }
            return exes;
        }

        public override object Clone() {
            return new BlockAttackCondition(SourceCardId, ConditionId, blockAttackedType, blockSide, probability);
        }
    }
}
