/*
 * Replaces one player's library with card descriptions resolved from a list of card ids.
 */
using System.Collections.Generic;
using System.Linq;
using Melvezo;
using Newtonsoft.Json;

namespace EvtaRel.Duel.Execution
{
    public class SetPlayerLibrary : ExecutionBase
    {
        [JsonProperty] private readonly PlayerNo playerNo;
        [JsonProperty] private readonly List<int> cardIdList;

        [JsonConstructor]
        public SetPlayerLibrary(PlayerNo playerNo, List<int> cardIdList)
        {
            this.playerNo = playerNo;
            this.cardIdList = cardIdList;
        }

        public override void Execute(Duel duel)
        {
            var player = duel.GetPlayer(this.playerNo);
            // Each id is resolved through duel.FindCardDesc in list order, so the library order
            // matches cardIdList, and an empty list passes an empty list on.
            var cardDescList = this.cardIdList.Select(duel.FindCardDesc).ToList();
            player.SetLibrary(cardDescList);
        }
    }
}
