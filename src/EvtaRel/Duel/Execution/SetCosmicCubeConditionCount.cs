/*
 * Sets the shard count of a cosmic cube condition on a battlefield slot. Execute resolves the slot
 * from SlotEnum, and only when the slot holds a resource does it find the condition by ConditionId
 * and write Count to ShardCount. A slot without a resource is left unchanged. IsPresentation is
 * serialized but Execute does not read it.
 */
using Newtonsoft.Json;


namespace EvtaRel.Duel.Execution
{
    /// <summary>
    /// 宇宙キューブの数をセットする
    /// </summary>
    class SetCosmicCubeConditionCount : ExecutionBase
    {
        /// <summary> 対象のスロット </summary>
        [JsonProperty]
        public readonly SlotEnum SlotEnum;
        /// <summary> スロットに設定されたコンディションのID </summary>
        [JsonProperty]
        public readonly int ConditionId;
        /// <summary> 設定するカウント数 </summary>
        [JsonProperty]
        public readonly int Count;
        /// <summary> 演出のジェネレートかどうか </summary>
        [JsonProperty]
        public readonly bool IsPresentation;
        public SetCosmicCubeConditionCount(SlotEnum slotEnum, int conditionId, int count, bool isPresentation) { this.SlotEnum = slotEnum; this.ConditionId = conditionId; this.Count = count; this.IsPresentation = isPresentation; }

        /// <summary>
        /// 実行
        /// </summary>
        public override void Execute(Duel duel)
        {
            Battlefield battlefield = duel.Battlefield;
            Slot slot = battlefield.GetSlot(SlotEnum);
            // リソースを保持してたら
            if (slot.HasResource())
            {
                CosmicCubeCondition cosmicCubeCondition = slot.FindConditionById(ConditionId) as CosmicCubeCondition;
                // ShardCount is overwritten, not incremented: a condition at 3 shards given Count
                // 1 ends at 1.
                cosmicCubeCondition.ShardCount = Count;
            }
        }
    }
}
