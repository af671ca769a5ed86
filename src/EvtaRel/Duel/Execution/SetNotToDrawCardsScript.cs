/*
 * Replaces the duel's list of card names not to draw with the carried list. The list object itself
 * is assigned, so the execution and the duel share it afterwards.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace EvtaRel.Duel.Execution
{
    class SetNotToDrawCardsScript : ExecutionBase
    {
        [JsonConstructor]
        public SetNotToDrawCardsScript(List<string> cardList)
        {
            this.cardList = cardList;
        }
        
        public override void Execute(Duel duel)
        {
            duel.NotToDrawCardsList = cardList;
        }

        [JsonProperty]
        private readonly List<string> cardList;
    }
}
