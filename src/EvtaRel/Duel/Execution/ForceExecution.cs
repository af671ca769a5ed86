/*
 * Holds four parameterless executions for specific card effects. Two of them, LivingFlameExecution
 * and HeimdallsClairvoyanceExecution, each add their own campaign-only flag to the duel's Flags
 * when run. OdinForceExecution and FearOfDeathExecution have empty Execute bodies and change
 * nothing in the duel. The flag adds go through AddIfNotExist, so running either one several times
 * in the same duel still leaves a single entry for its flag.
 */
using Melvezo;
using Newtonsoft.Json;
using System.Runtime.CompilerServices;

namespace EvtaRel.Duel.Execution
{
    /// <summary>
    /// オーダーフォース演出
    /// </summary>
    public class OdinForceExecution : ExecutionBase
    {
        #region コンストラクタ

        /// <summary>
        /// コンストラクタ
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public OdinForceExecution()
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
            //特に演出はない
        }

        #endregion メソッド
    }

    /// <summary>
    /// 生ける業火/ヨト・ハールバランケ演出
    /// </summary>
    public class LivingFlameExecution : ExecutionBase
    {
        #region コンストラクタ

        /// <summary>
        /// コンストラクタ
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public LivingFlameExecution()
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
            // キャンペーンフラグを立てる　
            var campaignFlag = DuelFlag.CampaignOnlyUsedLivingFlame;
            // AddIfNotExist makes this step repeatable. A second run in the same duel leaves Flags
            // as they were instead of adding a duplicate entry.
            duel.Flags.AddIfNotExist(campaignFlag);
        }

        #endregion メソッド
    }

    /// <summary>
    /// ヘイムダルの千里眼/エイノスル&アルラウゲ演出
    /// </summary>
    public class HeimdallsClairvoyanceExecution : ExecutionBase
    {
        #region コンストラクタ

        /// <summary>
        /// コンストラクタ
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public HeimdallsClairvoyanceExecution()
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
            // キャンペーンフラグを立てる　
            var campaignFlag = DuelFlag.CampaignOnlyUsedHeimdallsClairvoyance;
			// This follows the same pattern as LivingFlameExecution but uses its own flag, so the
			// two flags are tracked separately. Running this execution does not set the living
			// flame flag.
			duel.Flags.AddIfNotExist(campaignFlag);
        }

        #endregion メソッド
    }

    /// <summary>
    /// 死の恐怖演出
    /// </summary>
    public class FearOfDeathExecution : ExecutionBase
    {
        #region コンストラクタ

        /// <summary>
        /// コンストラクタ
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public FearOfDeathExecution()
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
            //特に演出はない
        }

        #endregion メソッド
    }
}
