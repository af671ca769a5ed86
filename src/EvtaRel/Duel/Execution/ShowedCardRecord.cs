/*
 * Stores, per card name, the level at which that card was shown to a player, in the player's
 * ShowedCardRecords.
 */
using Newtonsoft.Json;

namespace EvtaRel.Duel.Execution
{
    public class ShowedCardRecord : ExecutionBase
    {
        [JsonProperty] private readonly PlayerNo playerNo;
        [JsonProperty] private readonly string cardName;
        [JsonProperty] private readonly int level;
        public ShowedCardRecord(PlayerNo playerNo, string cardName, int level) { this.playerNo = playerNo; this.cardName = cardName; this.level = level; }

        public override void Execute(Duel duel)
        {
            var player = duel.GetPlayer(this.playerNo);
            // Only the first level per name is kept: a card shown at level 1 and later at level 3
            // stays stored as 1.
            if (player.ShowedCardRecords.ContainsKey(this.cardName))
                return;
            
            player.ShowedCardRecords.Add(this.cardName, this.level);
        }
    }
}
