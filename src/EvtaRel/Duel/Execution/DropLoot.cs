/*
 * Describes a loot drop for one player through a player number, slot, loot ID and item count. The
 * class declares no Execute, so what running it does comes from ExecutionBase.
 */
using Newtonsoft.Json;

namespace EvtaRel.Duel.Execution
{
    /// <summary>
    /// ルートのドロップ
    /// </summary>
    public class DropLoot : ExecutionBase
    {
        #region フィールド

        /// <summary>
        /// プレイヤー番号
        /// </summary>
        [JsonProperty]
        public readonly PlayerNo PlayerNo;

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
        /// All four values are stored as given. The item count is not range-checked, and there is
        /// no JsonConstructor attribute.
        /// </summary>
        public DropLoot(PlayerNo playerNo, SlotEnum slotEnum, string lootId, int itemCount) { this.PlayerNo = playerNo; this.SlotEnum = slotEnum; this.LootId = lootId; this.ItemCount = itemCount; }

        #endregion フィールド
    }
}
