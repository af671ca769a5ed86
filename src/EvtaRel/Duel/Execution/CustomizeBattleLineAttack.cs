/*
 * Configures the all-out attack line presentation through four Use flags, an Active switch and a
 * last attacker name. Execute reads only Active and LastAttackerName, and from them sets the
 * duel's MustLastBattleLineAttack. The Use flags are carried as serialized data and are not read
 * here.
 */
using Newtonsoft.Json;
using System.Runtime.CompilerServices;

namespace EvtaRel.Duel.Execution
{
    /// <summary>
    /// 総攻撃のラインを変更する
    /// </summary>
    internal class CustomizeBattleLineAttack : ExecutionBase
    {
        #region フィールド

        /// <summary>
        /// 指揮官ポップを使うか
        /// </summary>
        [JsonProperty]
        public readonly bool UseLeaderPopup;

        /// <summary>
        /// グループパネルを使うか
        /// </summary>
        [JsonProperty]
        public readonly bool UseGroupPanel;

        /// <summary>
        /// サイドカットインを使うか
        /// </summary>
        [JsonProperty]
        public readonly bool UseSideCutIn;

        /// <summary>
        /// ラストカットインを使うか
        /// </summary>
        [JsonProperty]
        public readonly bool UseLastCutIn;

        /// <summary>
        /// 使うかどうか
        /// </summary>
        [JsonProperty]
        public readonly bool Active;

        /// <summary>
        /// ラスト攻撃者の名前
        /// </summary>
        [JsonProperty]
        public readonly string LastAttackerName;
        /// <summary>
        /// The constructor takes lastAttackerName before active, which differs from the order of
        /// the fields. Positional callers must follow the parameter order, not the field order.
        /// </summary>
        public CustomizeBattleLineAttack(bool useLeaderPopup, bool useGroupPanel, bool useSideCutIn, bool useLastCutIn, string lastAttackerName, bool active) { this.UseLeaderPopup = useLeaderPopup; this.UseGroupPanel = useGroupPanel; this.UseSideCutIn = useSideCutIn; this.UseLastCutIn = useLastCutIn; this.LastAttackerName = lastAttackerName; this.Active = active; }

        #endregion フィールド

        #region メソッド

        /// <summary>
        /// 演出の実行
        /// </summary>
        /// <param name="duel">デュエル</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Execute(Duel duel)
        {
            // Example: when Active is false the result is an empty string whatever the name is.
            // When Active is true with the name "A", "A" is stored. An active entry with a null
            // name stores null rather than an empty string.
            duel.MustLastBattleLineAttack = (!this.Active) ? string.Empty : this.LastAttackerName;
        }

        #endregion メソッド
    }
}
