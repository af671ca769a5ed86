/*
 * Records that a card was used against a character's use-event condition. Execute finds the
 * character by cardId, looks up its condition by conditionId as a UseEventCardCondition, and
 * appends actionCardId to that condition's processed ID list, which ResetEventCardConditionValue
 * empties.
 */
using Newtonsoft.Json;

namespace EvtaRel.Duel.Execution
{
    /// <summary>
    /// 特定のリソースを参照して使用したカードのIDを保持する条件の使用したカードのIDの追加
    /// </summary>
    public class AddUseEventCardConditionValue : ExecutionBase
    {
        [JsonProperty]
        private readonly int conditionId;
        [JsonProperty]
        private readonly int cardId;
        [JsonProperty]
        private readonly int actionCardId;
        public AddUseEventCardConditionValue(int conditionId, int cardId, int actionCardId) { this.conditionId = conditionId; this.cardId = cardId; this.actionCardId = actionCardId; }
        public override void Execute(Duel duel)
        {
            var character = duel.Battlefield.FindCharacter(cardId);
            var useEventCondition = character.FindConditionById(conditionId) as UseEventCardCondition;
            useEventCondition.ProcessedIdList.Add(actionCardId);
        }
    }
}
