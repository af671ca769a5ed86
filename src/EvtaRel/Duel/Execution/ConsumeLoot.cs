/*
 * Records loot use on a player's objective records. Execute raises the AcquireLoot entry keyed by
 * the loot ID by the item count. SlotEnum is stored and serialized but not read here.
 */
using Newtonsoft.Json;
using System.Runtime.CompilerServices;

namespace EvtaRel.Duel.Execution
{
    /// <summary>
    /// ルートの消費
    /// </summary>
    public class ConsumeLoot : ExecutionBase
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
        /// All four values are stored unchecked. The loot ID is used as a key later, so an empty or
        /// null ID reaches Increase as it is.
        /// </summary>
        public ConsumeLoot(PlayerNo playerNo, SlotEnum slotEnum, string lootId, int itemCount) { this.PlayerNo = playerNo; this.SlotEnum = slotEnum; this.LootId = lootId; this.ItemCount = itemCount; }

        #endregion フィールド

        #region メソッド

        /// <summary>
        /// 演出の実行
        /// </summary>
        /// <param name="duel">デュエル</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Execute(Duel duel)
        {
            var player = duel.GetPlayer(this.PlayerNo);
            // ItemCount is passed straight to Increase, so a zero count or a negative count
            // reaches it unchanged. The objective type is fixed to AcquireLoot and does not depend
            // on the slot.
            player.Records.Increase(ObjectiveType.AcquireLoot, this.LootId, this.ItemCount);
        }

        #endregion メソッド
    }
}
