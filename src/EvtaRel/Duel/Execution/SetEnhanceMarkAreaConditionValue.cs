/*
 * Queues a target card ID on an enhance-mark area condition, recording each target the source card
 * acted on. Execute finds the area condition by conditionId and enqueues targetCardId only when
 * the condition's SourceCardId equals sourceId and its type is EnhanceMarkAreaCondition. Any
 * mismatch does nothing. DequeueEnhanceMarkConditionValue removes entries from the same queue.
 */
using Newtonsoft.Json;

namespace EvtaRel.Duel.Execution
{
    /// <summary>
    /// 起点のカードが取った行動をした対象の割合に応じて
    /// 対象のステータスが上昇するコンディションインスタンスにIDを設定する
    /// </summary>
    /// <remarks>
    /// 割合をきめるため
    /// </remarks>
    public class SetEnhanceMarkAreaConditionValue : ExecutionBase
    {
        [JsonProperty]
        private readonly int conditionId;
        [JsonProperty]
        private readonly int sourceId;
        [JsonProperty]
        private readonly int targetCardId;
        public SetEnhanceMarkAreaConditionValue(int conditionId, int sourceId, int targetCardId) { this.conditionId = conditionId; this.sourceId = sourceId; this.targetCardId = targetCardId; }

        /// <summary>
        /// 起点のカードが取った行動をした対象をキューに追加する
        /// </summary>
        public override void Execute(Duel duel)
        {
            
            var areaCondition = duel.Battlefield.FindAreaConditionByConditionId(conditionId);
            // Left null when either check fails, so the final null check covers both a different
            // source card and a different condition type.
            EnhanceMarkAreaCondition enhanceMarkAreaCondition = null;
            // 起点となるカードのIDが指定したものか
            if (areaCondition.SourceCardId == sourceId)
            {
                // このコンディションタイプがロビン専用型だった場合キャストする
                enhanceMarkAreaCondition = areaCondition as EnhanceMarkAreaCondition;
            }

            // ヌルチェック
            if (enhanceMarkAreaCondition != null)
            {
                enhanceMarkAreaCondition.TargetIdList.Enqueue(targetCardId);
            }
        }
    }
}
