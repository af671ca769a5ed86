/*
 * Swaps the leader of one player. Of its five public fields, Execute reads only PlayerNo and
 * Leader. LeaderName, HasShot and LeaderDescKey travel with the object but do not affect duel
 * state in this method.
 */
using Newtonsoft.Json;
using System.Runtime.CompilerServices;

namespace EvtaRel.Duel.Execution
{
    /// <summary>
    /// 指揮官の変更
    /// </summary>
    internal class ChangeLeader : ExecutionBase
    {
        #region フィールド

        /// <summary>
        /// プレイヤー番号
        /// </summary>
        [JsonProperty]
        public readonly PlayerNo PlayerNo;

        /// <summary>
        /// 指揮官の名前
        /// </summary>
        [JsonProperty]
        public readonly string LeaderName;

        /// <summary>
        /// 指揮官
        /// </summary>
        [JsonProperty]
        public readonly Leader Leader;

        /// <summary>
        /// 撃破済みか
        /// </summary>
        [JsonProperty]
        public readonly bool HasShot;

        /// <summary>
        /// 指揮官の説明文のキー
        /// </summary>
        [JsonProperty]
        public readonly string LeaderDescKey;
        /// <summary>
        /// Positional constructor that stores all five values as given, with no checks and no
        /// JsonConstructor attribute.
        /// </summary>
        public ChangeLeader(PlayerNo playerNo, string leaderName, Leader leader, bool hasShot, string leaderDescKey) { this.PlayerNo = playerNo; this.LeaderName = leaderName; this.Leader = leader; this.HasShot = hasShot; this.LeaderDescKey = leaderDescKey; }

        #endregion フィールド

        #region メソッド

        /// <summary>
        /// 演出の実行
        /// </summary>
        /// <param name="duel">デュエル</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Execute(Duel duel)
        {
            var player = duel.GetPlayer(this.PlayerNo);
            // The Leader object is passed on directly. This method does not reject a null leader,
            // and the player must exist for the stored number.
            player.ChangeLedaer(this.Leader);
        }

        #endregion メソッド
    }
}
