/*
 * Carries a debug string as a public field. With no Execute override, what running it does comes
 * from ExecutionBase.
 */
using Newtonsoft.Json;
using System.Runtime.CompilerServices;

namespace EvtaRel.Duel.Execution
{
    /// <summary>
    /// json確認用のデバッグ演出
    /// </summary>
    internal class DebugOutScript : ExecutionBase
    {
        #region フィールド

        /// <summary>
        /// デバッグ文字列
        /// </summary>
        [JsonProperty]
        public readonly string DebugString;

        #endregion フィールド

        #region コンストラクタ

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="debugString">デバッグ文字列</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public DebugOutScript(string debugString)
        {
            // The string is stored as given, null included, and this constructor has no
            // JsonConstructor attribute.
            this.DebugString = debugString;
        }

        #endregion コンストラクタ
    }
}
