/*
 * Carries a presentation wait time as a public serialized value. The class declares no Execute of
 * its own, so what running it does comes from ExecutionBase.
 */
using Newtonsoft.Json;
using System.Runtime.CompilerServices;

namespace EvtaRel.Duel.Execution
{
    /// <summary>
    /// 演出の待ち時間を追加する
    /// </summary>
    internal class AddPresentationDurationScript : ExecutionBase
    {
        #region フィールド

        /// <summary>
        /// 演出の待ち時間
        /// </summary>
        [JsonProperty]
        public readonly float duration;

        #endregion フィールド

        #region コンストラクタ

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="duration_">演出の待ち時間</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [JsonConstructor]
        public AddPresentationDurationScript(float duration_)
        {
            // The value is stored as given, with no range check, so zero or negative durations
            // pass through.
            this.duration = duration_;
        }

        #endregion コンストラクタ
    }
}
