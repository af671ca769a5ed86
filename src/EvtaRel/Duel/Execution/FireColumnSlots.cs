/*
 * Describes a fire column on one slot column, optionally shown reversed. Execute is empty, so the
 * object only carries Column and Reverse.
 */
using Newtonsoft.Json;
using System.Runtime.CompilerServices;

namespace EvtaRel.Duel.Execution
{
    /// <summary>
    /// 列スロットに火柱
    /// </summary>
    internal class FireColumnSlots : ExecutionBase
    {
        #region フィールド

        /// <summary>
        /// 列
        /// </summary>
        [JsonProperty]
        public int Column;

        /// <summary>
        /// 逆表示にするかどうか
        /// </summary>
        [JsonProperty]
        public bool Reverse;
        /// <summary>
        /// The fields are public and not readonly, so they can be reassigned after construction.
        /// The column index is not range-checked.
        /// </summary>
        public FireColumnSlots(int column, bool reverse) { this.Column = column; this.Reverse = reverse; }

        #endregion フィールド

        #region メソッド

        /// <summary>
        /// 演出の実行
        /// </summary>
        /// <param name="duel">デュエル</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Execute(Duel duel)
        {
            //特に演出はない
        }

        #endregion メソッド
    }
}
