/*
 * Sets the duel's AI penalty to a fixed integer when executed. The value comes from the
 * constructor, which JSON deserialization also uses.
 */
using Newtonsoft.Json;
using System.Runtime.CompilerServices;

namespace EvtaRel.Duel.Execution
{
    /// <summary>
    /// AIにペナルティを設定します
    /// </summary>
    internal class SetAIPanelty : ExecutionBase
    {
        #region フィールド

        /// <summary>
        /// AIのペナルティ
        /// </summary>
        [JsonProperty]
        private readonly int AIPanelty;

        #endregion フィールド

        #region コンストラクタ

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="aiPanelty">ペナルティ量</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [JsonConstructor]
        public SetAIPanelty(int aiPanelty)
        {
            // Any int is accepted, including zero and negative values.
            this.AIPanelty = aiPanelty;
        }

        #endregion コンストラクタ

        #region メソッド

        /// <summary>
        /// 演出の実行
        /// </summary>
        /// <param name="duel">デュエル</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Execute(Duel duel)
        {
            // This assignment replaces any earlier value instead of adding to it. With 5 already
            // set, running this with 3 leaves 3.
            duel.AIPanelty = this.AIPanelty;
        }

        #endregion メソッド
    }
}
