/*
 * Passes one stored condition ID to the duel's RegisterConditionId when executed. The ID is the
 * object's only state and comes from the constructor, which JSON deserialization also uses.
 */
using Newtonsoft.Json;
using System.Runtime.CompilerServices;

namespace EvtaRel.Duel.Execution
{
    /// <summary>
    /// コンディションIDの登録
    /// </summary>
    public class RegisterConditionId : ExecutionBase
    {
        #region フィールド

        /// <summary>
        /// Id
        /// </summary>
        [JsonProperty]
        private readonly int conditionId;

        #endregion フィールド

        #region コンストラクタ

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="conditionId">Id</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [JsonConstructor]
        public RegisterConditionId(int conditionId)
        {
            // Any int is accepted here, including zero and negative values.
            this.conditionId = conditionId;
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
            // Running this twice registers the same ID twice. Whether that creates a duplicate is
            // decided by Duel.RegisterConditionId.
            duel.RegisterConditionId(this.conditionId);
        }

        #endregion メソッド
    }
}
