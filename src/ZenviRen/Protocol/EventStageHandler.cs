/*
 * Sends the EventStage Start request with a stage id and a deck index through the connection and
 * returns the typed reply to the caller.
 */
using UnityEngine;
using EvtaRel;


namespace ZenviRen.Protocol
{
    public partial class SilvervineRPC
    {
        public partial class EventStageHandler
        {
            ISilvervineConnection connection;
            public EventStageHandler(ISilvervineConnection connection)
            {
                this.connection = connection;
            }

            public EventStage_Start.Ret Start(string eventStageId, int deckIndex)
            {
                return connection.Send<EventStage_Start.Arg,EventStage_Start.Ret>("EventStage", "Start", new EventStage_Start.Arg(eventStageId, deckIndex));
            }
        }
    }
}
