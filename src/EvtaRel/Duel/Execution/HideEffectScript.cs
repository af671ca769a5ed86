/*
 * Names an effect to hide. Execute is empty, so the object only carries EffectName and leaves the
 * Duel untouched.
 */
using Newtonsoft.Json;
using System.Runtime.CompilerServices;

namespace EvtaRel.Duel.Execution
{
    /// <summary>
    /// エフェクトを非表示
    /// </summary>
    internal class HideEffectScript : ExecutionBase
    {
        #region フィールド

        /// <summary>
        /// 非表示表示するエフェクト
        /// </summary>
        [JsonProperty]
        public readonly string EffectName;

        #endregion フィールド

        #region コンストラクタ

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="effectName">非表示表示するエフェクト</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [JsonConstructor]
        public HideEffectScript(string effectName)
        {
            // The name is stored as given; this method does not check for null or an unknown name.
            // JsonConstructor lets deserialization fill the readonly field through this parameter.
            this.EffectName = effectName;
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
            //特に演出はない
        }

        #endregion メソッド
    }
}
