/*
 * Empties the processed card ID list of a character's use-event condition, found by cardId and
 * then conditionId, so later AddUseEventCardConditionValue executions start recording into an
 * empty list.
 */
using Newtonsoft.Json;

namespace EvtaRel.Duel.Execution
{
    /// <summary>
    /// 特定のリソースを参照して使用したカードのIDを保持する条件の使用したカードのIDのリセット
    /// </summary>
    public class ResetEventCardConditionValue : ExecutionBase
    {
        [JsonProperty]
        private readonly int conditionId;
        [JsonProperty]
        private readonly int cardId;
        public ResetEventCardConditionValue(int conditionId, int cardId) { this.conditionId = conditionId; this.cardId = cardId; }
        public override void Execute(Duel duel)
        {
           var character = duel.Battlefield.FindCharacter(cardId);
            var useEventCondition = character.FindConditionById(conditionId) as UseEventCardCondition;
            useEventCondition.ProcessedIdList.Clear();
        }
    }
}
