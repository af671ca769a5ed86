/*
 * Clears the mission wave's notice state. When the duel has a wave, it turns off the recruit-turn
 * notice and empties the set of notice slots.
 */
using System.Runtime.CompilerServices;
using EvtaRel.Data;

namespace EvtaRel.Duel.Execution
{
    /// <summary>
    /// ミッションAIの後片付け演出
    /// </summary>
    internal class MissionAICleanUp : ExecutionBase
    {
        #region コンストラクタ

        /// <summary>
        /// コンストラクタ
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public MissionAICleanUp()
        {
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
            // A duel without a wave skips both resets, so in such a duel running this changes
            // nothing. Running it twice gives the same result as running it once.
            if (duel.Wave != null)
            {
                //ウェイブ維持状態解除
                duel.Wave.IsNoticeRecruitTurn = false;

                //通知スロットの解除
                duel.Wave.NoticeSlotSet.Clear();
            }
        }

        #endregion メソッド
    }
}
