/*
 * Pairs a battlefield slot with an effect name for a billboard effect. Execute is empty, so both
 * values are only carried and the Duel is not changed.
 */
using Newtonsoft.Json;
using System.Runtime.CompilerServices;

namespace EvtaRel.Duel.Execution
{
    /// <summary>
    /// ビルボードエフェクトを演出
    /// </summary>
    internal class SetBillboardEffectScript : ExecutionBase
    {
        #region フィールド

        /// <summary>
        /// スロット
        /// </summary>
        [JsonProperty]
        public readonly SlotEnum SlotEnum;

        /// <summary>
        /// 演出するエフェクト
        /// </summary>
        [JsonProperty]
        public readonly string EffectName;
        /// <summary>
        /// Both values are stored unchecked, and there is no JsonConstructor attribute here.
        /// </summary>
        public SetBillboardEffectScript(SlotEnum slotEnum, string effectName) { this.SlotEnum = slotEnum; this.EffectName = effectName; }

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
