/*
 * Turns the duel's interruption state on or off. When isBlock is true it records the card name and
 * the dialogue key on the duel; when it is false it resets both.
 */
using Newtonsoft.Json;
using System.Runtime.CompilerServices;
using EvtaRel.Data;

namespace EvtaRel.Duel.Execution
{
    /// <summary>
    /// 割り込み演出
    /// </summary>
    internal class BlockAnotherActionScript : ExecutionBase
    {
        #region フィールド

        /// <summary>
        /// カード名
        /// </summary>
        [JsonProperty]
        private readonly string cardName;

        /// <summary>
        /// 割り込みかどうか
        /// </summary>
        [JsonProperty]
        private readonly bool isBlock;

        /// <summary>
        /// 割り込み時のセリフのキー
        /// </summary>
        [JsonProperty]
        private readonly string dialogueKey;
        /// <summary>
        /// Plain positional constructor without a JsonConstructor attribute. All three values are
        /// stored unchecked.
        /// </summary>
        public BlockAnotherActionScript(string cardName, bool isBlock, string dialogueKey) { this.cardName = cardName; this.isBlock = isBlock; this.dialogueKey = dialogueKey; }

        #endregion フィールド

        #region メソッド

        /// <summary>
        /// 演出の実行
        /// </summary>
        /// <param name="duel">デュエル</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Execute(Duel duel)
        {
            // isBlock alone picks the branch. In the ending branch cardName and dialogueKey are
            // not read at all.
            if (this.isBlock)
            {
                //割り込みの場合
                duel.checkCardName = this.cardName;
                duel.dialogueKeyWhenBlock = this.dialogueKey;
            }
            else
            {
                //割り込み終了
                duel.checkCardName = string.Empty;
                // Ending the interruption leaves checkCardName as an empty string but the dialogue
                // key as null, so code that reads them has to test each one in its own way.
                duel.dialogueKeyWhenBlock = null;
            }
        }

        #endregion メソッド
    }
}
