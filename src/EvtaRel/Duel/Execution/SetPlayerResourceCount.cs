/*
 * Applies a player's new resource count as an absolute value and adds any gained amount to that
 * player's AcquireResources record.
 */
using Newtonsoft.Json;

namespace EvtaRel.Duel.Execution
{
    public class SetPlayerResourceCount : ExecutionBase
    {
        [JsonProperty] public readonly PlayerNo PlayerNo;
        [JsonProperty] public readonly int ResultResourceCount;
        [JsonProperty] public readonly int ChangeResourceCount;
        [JsonProperty] public readonly int FromSlotEnum;
        [JsonProperty] public readonly bool IsMuteGetResourceVoice;
        public SetPlayerResourceCount(PlayerNo playerNo, int resultResourceCount, int changeResourceCount, int fromSlotEnum = -1, bool isMuteGetResourceVoice = false, bool isTurnOverride = false) { this.PlayerNo = playerNo; this.ResultResourceCount = resultResourceCount; this.ChangeResourceCount = changeResourceCount; this.FromSlotEnum = fromSlotEnum; this.IsMuteGetResourceVoice = isMuteGetResourceVoice; }

        public override void Execute(Duel duel)
        {
            var player = duel.GetPlayer(this.PlayerNo);
            // The count is assigned from ResultResourceCount, not adjusted by ChangeResourceCount,
            // so the caller supplies the final total.
            player.ResourceCount = this.ResultResourceCount;
            // Only gains are recorded: going from 3 to 5 with a change of 2 adds 2, while a change
            // of 0 or a negative spend records nothing.
            if (this.ChangeResourceCount > 0)
                player.Records.Increase(ObjectiveType.AcquireResources, string.Empty, this.ChangeResourceCount);
        }
    }
}
