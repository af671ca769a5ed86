/*
 * Moves the duel to a campaign step and records the turn from which that step counts. It then
 * clears every player's action log. The step is a single private int taken from the constructor or
 * from JSON.
 */
using Newtonsoft.Json;
using System.Runtime.CompilerServices;
using System;

namespace EvtaRel.Duel.Execution
{
    /// <summary>
    /// キャンペーンステップを設定する
    /// </summary>
    internal class SetCampaignStep : ExecutionBase
    {
        #region フィールド

        /// <summary>
        /// 設定するキャンペーンステップ
        /// </summary>
        [JsonProperty]
        private readonly int step;

        #endregion フィールド

        #region コンストラクタ

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="step">キャンペーンステップ</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [JsonConstructor]
        public SetCampaignStep(int step)
        {
            this.step = step;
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
            duel.CampaignStep = step;
            duel.CampaignStartTurn = Math.Max(duel.Turn, 1); //ターン0でキャンペーンが進む場合は1を開始ターンにする
            // When Player2 has the turn, the start turn moves one later. Example: turn 4 with
            // Player2 to act gives start turn 5, and turn 0 with Player2 gives 1 + 1 = 2.
            if (duel.TurnSide == PlayerNo.Player2)
            {
                duel.CampaignStartTurn += 1;
            }

            // The logs are cleared only after the step and the start turn are set, and this runs
            // for each player through ForeachPlayer.
            duel.ForeachPlayer(
                (player) =>
                {
                    //キャンペーンの最初のターンの操作ログ使わないので、消して置く
                    player.ActionLogList.Clear();
                });
        }

        #endregion メソッド
    }
}
