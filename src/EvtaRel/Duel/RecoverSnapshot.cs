/*
 * Packages the results of restoring a duel snapshot into one serialized execution: a player
 * snapshot for the local side, one for the opponent, plus battlefield and duel-value snapshot
 * results. The constructor only stores the four results, and no Execute override is defined here,
 * so the base class behaviour applies.
 */
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using EvtaRel.Duel.Execution;
using EvtaRel.Snapshot;

namespace EvtaRel.Duel
{
    public class RecoverSnapshot : ExecutionBase
    {
        [JsonProperty]
        public readonly PlayerSnapshotResult MyPlayerSnapshotResult;
        [JsonProperty]
        public readonly PlayerSnapshotResult OpponentPlayerSnapshotResult;
        [JsonProperty]
        public readonly BattlefieldSnapshotResult BattlefieldSnapshotResult;
        [JsonProperty]
        public readonly DuelValueSnapshotResult DuelValueSnapshotResult;
        
        public RecoverSnapshot(PlayerSnapshotResult myPlayerSnapshotResult, PlayerSnapshotResult opponentPlayerSnapshotResult, BattlefieldSnapshotResult battlefieldSnapshotResult, DuelValueSnapshotResult duelValueSnapshotResult)
        {
            MyPlayerSnapshotResult = myPlayerSnapshotResult; OpponentPlayerSnapshotResult = opponentPlayerSnapshotResult; BattlefieldSnapshotResult = battlefieldSnapshotResult; DuelValueSnapshotResult = duelValueSnapshotResult;
        }
    }
}
