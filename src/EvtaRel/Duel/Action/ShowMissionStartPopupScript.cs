/*
 * Script-only action with no data of its own that, outside PvP duels, returns one
 * ShowMissionStartPopup execution.
 */
using System.Collections.Generic;
using EvtaRel.Duel.Action;
using EvtaRel.Duel.Execution;
using Newtonsoft.Json;

namespace EvtaRel.Duel.Action
{
    public class ShowMissionStartPopupScript : DuelActionBase
    {
        public ShowMissionStartPopupScript(PlayerNo playerNo) : base(playerNo)
        {
        }

        public override bool Validate(Duel duel)
        {
            // Only the duel type is checked; the acting player plays no part in Validate or
            // Process.
            return !duel.DuelType.IsPvp();
        }

        public override List<IExecution> Process(Duel duel)
        {
            return new List<IExecution>
            {
                new EvtaRel.Duel.Execution.ShowMissionStartPopup(),
            };
        }
    }
}
