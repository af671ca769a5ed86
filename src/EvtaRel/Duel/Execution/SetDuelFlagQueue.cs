/*
 * Holds a duel flag and a boolean value as JSON-serialized fields. Its Execute body is empty, so
 * running it leaves the duel state as it was.
 */
using Newtonsoft.Json;
using Melvezo;

namespace EvtaRel.Duel.Execution
{
    public class SetDuelFlagQueue : ExecutionBase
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
        public SetDuelFlagQueue(DuelFlag flag, bool value) { this.Flag = flag; this.Value = value; }
        public override void Execute(Duel duel)
        {
        }
    }
}
