/*
 * Applies a stored condition to one character on the battlefield, which it finds by target ID.
 * Both fields are filled only through JSON, because the class declares no constructor that sets
 * them.
 */
using Newtonsoft.Json;
using System.Runtime.CompilerServices;

namespace EvtaRel.Duel.Execution
{
    /// <summary>
    /// キャラクターにコンディションを設定する演出
    /// </summary>
    internal class AddCharacterConditionScript : ExecutionBase
    {
        #region フィールド

        /// <summary>
        /// キャラクターID
        /// </summary>
        [JsonProperty]
        private readonly int targetId;

        /// <summary>
        /// コンディション
        /// </summary>
        [JsonProperty]
        private readonly Condition condition;

        #endregion フィールド

        #region メソッド

        /// <summary>
        /// 演出の実行
        /// </summary>
        /// <param name="duel">デュエル</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Execute(Duel duel)
        {
            var battleField = duel.Battlefield;
            // The lookup result is used without a null check, so the target ID must match a
            // character that is on the battlefield.
            var character = battleField.FindCharacter(this.targetId);
            character.SetConditon(this.condition);
        }

        #endregion メソッド
    }
}
