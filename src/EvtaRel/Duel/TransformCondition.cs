/*
 * Records the card a character transformed from. It sets JustTransform when the condition is
 * added. On removal, it queues a Remove trigger and, unless the original card is a token, returns
 * that card to its owner's library.
 */
using System.Collections.Generic;
using EvtaRel.Duel.Execution;
using Newtonsoft.Json;
namespace EvtaRel.Duel {

    public class TransformCondition : Condition {

        [JsonProperty]
        public readonly int OriginalId;

        public TransformCondition(int sourceCardId, int conditionId, int originalId) : base(sourceCardId, conditionId) {
            OriginalId = originalId;
        }

        public override List<IExecution> ProcessAddCondition(Duel duel, int id) {
            var exes = new List<IExecution>();
            exes.Add(new SetCharacterFlag(id, CharacterFlag.JustTransform, true));
            return exes;

        }

        public override List<IExecution> ProcessRemoveCondition(Duel duel, int id) {
            var exes = new List<IExecution>();
            exes.Add(ConditionFactory.CreateConditionTriggerExecution(duel, SourceCardId, ConditionId, id, ConditionStatus.Remove));
            // The original card is looked up through the stored OriginalId when the condition is
            // removed, not when it is added.
            var originalCardDesc = duel.FindCardDesc(OriginalId);

            // Tokens skip both steps. Otherwise the card goes back to its owner's library, and its
            // knockout count rises by one, for example from 2 to 3.
            if (!originalCardDesc.IsToken) {
                exes.Add(new AddCardToLibrary(originalCardDesc.Owner, originalCardDesc.CardId));
                exes.Add(new SetCardKnockOutCount(originalCardDesc.CardId, originalCardDesc.KnockoutCount + 1));
            }
            return exes;
        }
            

        public override object Clone() {
            return new TransformCondition(SourceCardId, ConditionId, OriginalId);
        }

    }
}
