/*
 * Script-only action that, outside PvP duels, returns one SetLibraryTopScript execution for the
 * acting player with a list of card names.
 */
using System.Collections.Generic;
using EvtaRel.Duel.Action;
using EvtaRel.Duel.Execution;
using Newtonsoft.Json;

namespace EvtaRel.Duel.Action
{
    public class SetLibraryTopScript : DuelActionBase
    {
        /// <summary>
        /// Card names as strings; the constructor keeps the caller's list reference, and no name or
        /// count is checked here.
        /// </summary>
        [JsonProperty]
        private readonly List<string> cardNames;

        public SetLibraryTopScript(PlayerNo playerNo, List<string> cardNames) : base(playerNo)
        {
            this.cardNames = cardNames;
        }

        public override bool Validate(Duel duel)
        {
            return !duel.DuelType.IsPvp();
        }
        
        public override List<IExecution> Process(Duel duel)
        {
            return new List<IExecution>
            {
                new EvtaRel.Duel.Execution.SetLibraryTopScript(this.playerNo, this.cardNames),
            };
        }
    }
}
