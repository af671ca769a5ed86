/*
 * Copies a stored start time into the duel's DuelTimerStartTime. The time is fixed when the
 * execution is constructed and is carried through JSON, so running the deserialized execution sets
 * the same instant.
 */
using Newtonsoft.Json;
using System;

namespace EvtaRel.Duel.Execution
{
    /// <summary>
    /// デュエルタイマーの開始時刻を設定する
    /// </summary>
    class SetDuelTimerStartTime : ExecutionBase
    {
        [JsonProperty]
        private readonly DateTime duelStartTime;

        [JsonConstructor]
        public SetDuelTimerStartTime(DateTime duelStartTime)
        {
            this.duelStartTime = duelStartTime;
        }

        /// <summary> 実行 </summary>
        public override void Execute(Duel duel)
        {
            duel.DuelTimerStartTime = duelStartTime;
        }
    }
}
