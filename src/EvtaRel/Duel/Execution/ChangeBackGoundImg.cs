/*
 * Carries the name of a new background image as a public field. Its Execute is empty, so running
 * it changes no Duel state and BgName only travels with the object.
 */
using Newtonsoft.Json;
using System.Runtime.CompilerServices;

namespace EvtaRel.Duel.Execution
{
    /// <summary>
    /// 背景画像変更
    /// </summary>
    internal class ChangeBackGoundImg : ExecutionBase
    {
        #region フィールド

        /// <summary>
        /// 新しい背景名
        /// </summary>
        [JsonProperty]
        public readonly string BgName;

        #endregion フィールド

        #region コンストラクタ

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="newBgName">背景名</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ChangeBackGoundImg(string newBgName)
        {
            // The name is stored without a check, so a null or empty name is kept as it is. Unlike
            // several sibling executions, this constructor has no JsonConstructor attribute.
            this.BgName = newBgName;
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
            //単なる情報のやりとりなので、何もしない
        }

        #endregion メソッド
    }
}
