/*
 * Execution that appends its stored action-log entry to the given player's ActionLogList when
 * applied.
 */
using Newtonsoft.Json;
using EvtaRel;
using System.Runtime.CompilerServices;
namespace EvtaRel.Duel.Execution {
    internal class AddActionLog : ExecutionBase {
        [JsonProperty]
        private readonly PlayerNo playerNo;
        [JsonProperty]
        private readonly ActionLogBase actionLog;
        public AddActionLog(PlayerNo playerNo, ActionLogBase actionLog) { this.playerNo = playerNo; this.actionLog = actionLog; }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Execute(Duel duel) {
            var player = duel.GetPlayer(playerNo);
            // There is no duplicate check, so applying the same execution twice adds the entry
            // twice.
            player.ActionLogList.Add(actionLog);
        }
    }
}
