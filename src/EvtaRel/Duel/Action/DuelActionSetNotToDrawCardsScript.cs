/*
 * Script-only duel action that, outside PvP duels, hands its list of card names to a
 * SetNotToDrawCardsScript execution and reads nothing from the duel state while processing.
 */
using System.Collections.Generic;
using EvtaRel.Duel.Action;
using EvtaRel.Duel.Execution;
using Newtonsoft.Json;

namespace EvtaRel.Duel.Action
{
    public class DuelActionSetNotToDrawCardsScript : DuelActionBase
    {
        /// <summary>
        /// Card names as given by the script; the constructor keeps the caller's list reference
        /// rather than copying it.
        /// </summary>
        [JsonProperty]
        private readonly List<string> cardList;
        
        public DuelActionSetNotToDrawCardsScript(PlayerNo playerNo, List<string> cardList) : base(playerNo)
        {
            this.cardList = cardList;
        }

        public override bool Validate(Duel duel)
        {
            return !duel.DuelType.IsPvp();
        }
        
        public override List<IExecution> Process(Duel duel)
        {
            return new List<IExecution>
            {
                new EvtaRel.Duel.Execution.SetNotToDrawCardsScript(this.cardList),
            };
        }
    }
}
