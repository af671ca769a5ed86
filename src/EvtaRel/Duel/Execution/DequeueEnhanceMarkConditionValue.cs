/*
 * Removes the front target ID from an enhance-mark area condition's queue, undoing what
 * SetEnhanceMarkAreaConditionValue enqueues. Execute finds the area condition by conditionId and
 * acts only when its SourceCardId equals sourceId and it is an EnhanceMarkAreaCondition; any other
 * case changes nothing.
 */
using Newtonsoft.Json;
namespace EvtaRel.Duel.Execution
{
    /// <summary>
    /// 起点のカードが取った行動をした対象の割合に応じて
    /// 対象のステータスが上昇するコンディションインスタンスのキューを
    /// 除く
    /// </summary>
    /// <remarks>
    /// 条件選択フェーズが起きたときのみ
    /// コンディションのデキュー
    /// </remarks>
    public class DequeueEnhanceMarkConditionValue : ExecutionBase
    {
        [JsonProperty]
        private readonly int conditionId;
        [JsonProperty]
        private readonly int sourceId;
        public DequeueEnhanceMarkConditionValue(int conditionId, int sourceId) { this.conditionId = conditionId; this.sourceId = sourceId; }
        public override void Execute(Duel duel)
        {
            var areaCondition = duel.Battlefield.FindAreaConditionByConditionId(conditionId);
            // Stays null unless both the source check and the type cast succeed, so the later null
            // check skips every other case.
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
                enhanceMarkAreaCondition.TargetIdList.Dequeue();
            }
        }
    }
}
