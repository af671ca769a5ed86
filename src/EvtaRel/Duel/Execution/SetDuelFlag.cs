/*
 * Turns a duel-wide flag on or off. A true Value adds Flag to the duel's flag collection through
 * AddIfNotExist, and false removes it, so the same execution type serves both directions.
 */
using Melvezo;

using Newtonsoft.Json;

namespace EvtaRel.Duel.Execution
{

    public class SetDuelFlag : ExecutionBase
    {
        /// <summary>
        /// 対象フラグ
        /// </summary>
        [JsonProperty]
        public readonly DuelFlag Flag;

        /// <summary>
        /// フラグの値
        /// </summary>
        [JsonProperty]
        public readonly bool Value;
        public SetDuelFlag(DuelFlag flag, bool value) { this.Flag = flag; this.Value = value; }

        /// <summary>
        /// フラグを設定する
        /// </summary>
        public override void Execute(Duel duel)
        {
            if (Value)
            {
                duel.Flags.AddIfNotExist(Flag);
            }
            else
            {
                duel.Flags.Remove(Flag);
            }
        }
    }
}
