/*
 * Replaces the MaxHandAfterDraw value on one player's hand with the given count. The player is
 * looked up by number on execution, and the value is assigned as given, with no range check.
 */
namespace EvtaRel.Duel.Execution
{
    public class SetMaxHandAfterDraw : ExecutionBase
    {
        [Newtonsoft.Json.JsonProperty]
        private readonly PlayerNo playerNo;

        [Newtonsoft.Json.JsonProperty]
        private readonly int maxHandAfterDrawCount;
        public SetMaxHandAfterDraw(PlayerNo playerNo, int maxHandAfterDrawCount) { this.playerNo = playerNo; this.maxHandAfterDrawCount = maxHandAfterDrawCount; }

        public override void Execute(Duel duel)
        {
            var player = duel.GetPlayer(this.playerNo);
            var hand = player.GetHand();
            hand.MaxHandAfterDraw = this.maxHandAfterDrawCount;
        }
    }
}
