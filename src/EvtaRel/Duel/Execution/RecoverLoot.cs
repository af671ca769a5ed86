/*
 * Holds the slot, loot ID and item count for a loot recovery. Unlike the drop and consume
 * executions it has no player number, and it declares no Execute.
 */
using Newtonsoft.Json;

namespace EvtaRel.Duel.Execution
{
    /// <summary>
    /// ルートの復帰
    /// </summary>
    public class RecoverLoot : ExecutionBase
    {
        #region フィールド

        /// <summary>
        /// スロット
        /// </summary>
        [JsonProperty]
        public readonly SlotEnum SlotEnum;

        /// <summary>
        /// ルートのID
        /// </summary>
        [JsonProperty]
        public readonly string LootId;

        /// <summary>
        /// アイテム数
        /// </summary>
        [JsonProperty]
        public readonly int ItemCount;
        /// <summary>
        /// All three values are stored as given, with no range check on the count.
        /// </summary>
        public RecoverLoot(SlotEnum slotEnum, string lootId, int itemCount) { this.SlotEnum = slotEnum; this.LootId = lootId; this.ItemCount = itemCount; }

        #endregion フィールド
    }
}
