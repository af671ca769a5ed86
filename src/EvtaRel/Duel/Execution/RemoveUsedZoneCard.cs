/*
 * Removes a card from a player's used zone by id when executed. The zone is searched first and
 * RemoveCard is called only when the card is there, so an id not in the zone leaves the zone
 * unchanged.
 */
using Newtonsoft.Json;
using System.Runtime.CompilerServices;

namespace EvtaRel.Duel.Execution
{
    class RemoveUsedZoneCard : ExecutionBase
    {
        [JsonProperty]
        public readonly PlayerNo PlayerNo;

        [JsonProperty]
        public readonly int CardId;
        public RemoveUsedZoneCard(PlayerNo playerNo, int cardId) { this.PlayerNo = playerNo; this.CardId = cardId; }

        #region execute
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Execute(Duel duel)
        {
            Player player = duel.GetPlayer(this.PlayerNo);

            UsedZone usedZone = player.GetUsedZone();
            CardDesc usedZoneLastCard = usedZone.FindCardById(this.CardId);
            if (usedZoneLastCard != null)
            {
                usedZone.RemoveCard(this.CardId);
            }
        }
        #endregion
    }
}
