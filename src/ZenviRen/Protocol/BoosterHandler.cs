/*
 * Wraps the Booster service's UseTicket operation, sending the ticket id through the shared
 * connection either as a blocking call or with success and error callbacks.
 */
using System;
using UnityEngine;
using EvtaRel;


namespace ZenviRen.Protocol
{
    public partial class SilvervineRPC
    {
        public class BoosterHandler
        {
            ISilvervineConnection connection;
            public BoosterHandler(ISilvervineConnection connection)
            {
                this.connection = connection;
            }

            /// <summary>
            /// Returns the typed reply directly. The Async variant below sends the same service,
            /// operation and argument but reports through callbacks instead.
            /// </summary>
            public Booster_UseTicket.Ret UseTicket(long ticketId)
            {
                return connection.Send<Booster_UseTicket.Arg, Booster_UseTicket.Ret>("Booster", "UseTicket", new Booster_UseTicket.Arg(ticketId));
            }

            public void UseTicketAsync(long ticketId, Action<Booster_UseTicket.Ret> callback, Action<LogicError> errorCallback)
            {
                connection.SendAsync<Booster_UseTicket.Arg, Booster_UseTicket.Ret>("Booster", "UseTicket", new Booster_UseTicket.Arg(ticketId), callback, errorCallback);
            }
        }
    }
}
