/*
 * Debug action that empties the acting player's hand, used zone and library by queuing removal
 * executions; it is accepted only when the duel reports IsDebugUsable. The whole hand goes in one
 * execution that covers all its ids. Used-zone and library cards get one execution each.
 */
#nullable enable

using System.Collections.Generic;
using EvtaRel.Duel.Execution;

namespace EvtaRel.Duel.Action
{
    public class RemoveAllCardScript: DuelActionBase
    {
        public RemoveAllCardScript(PlayerNo playerNo): base(playerNo)
        {
            
        }

        public override bool Validate(Duel duel)
        {
            return duel.IsDebugUsable;
        }

        public override List<IExecution> Process(Duel duel)
        {
            var executions = new List<IExecution>();
            
            var player = duel.GetPlayer(playerNo);
            var hand = player.GetHand();
            executions.Add(new RemoveHandCard(playerNo, hand.CardIdList));

            var usedZone = player.GetUsedZone();
            // The id lists are read as they stand while Process builds the list, before any queued
            // removal runs.
            var cardIdList = usedZone.CardIdList;
            foreach (var cardId in cardIdList)
            {
                executions.Add(new RemoveUsedZoneCard(playerNo, cardId));
            }

            var library = player.GetLibrary();
            var libraryCardIdList = library.CardIdList;
            foreach (var cardId in libraryCardIdList)
            {
                executions.Add(new RemoveLibraryCard(playerNo, cardId, false));
            }
            
            return executions;
        }
    }
}
