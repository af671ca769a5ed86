/*
 * Carries a single funnel information string as a public field. Its Execute leaves the Duel
 * untouched, so the value only travels with the object.
 */
using Newtonsoft.Json;
using System.Runtime.CompilerServices;

namespace EvtaRel.Duel.Execution
{
    /// <summary>
    /// 導線
    /// </summary>
    internal class ReportFunnel : ExecutionBase
    {
        #region フィールド

        /// <summary>
        /// 導線情報
        /// </summary>
        [JsonProperty]
        public readonly string FunnelInfo;

        #endregion フィールド

        #region コンストラクタ

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="funnelInfo">導線情報</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ReportFunnel(string funnelInfo)
        {
            // The string is stored as given. No format is enforced, null is kept, and this
            // constructor has no JsonConstructor attribute.
            this.FunnelInfo = funnelInfo;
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
            //アナリティクス用情報なので何もしない
        }

        #endregion メソッド
    }
}
