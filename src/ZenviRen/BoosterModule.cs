/*
 * Spends booster tickets on the server through the RPC module's booster service and counts the
 * tickets the user holds. Ticket rows come from the injected server data module's user booster
 * ticket table. A ticket can be chosen by name, which resolves to the first matching row id, or
 * passed in directly by row id. Results arrive asynchronously as lists of string arrays, handed to
 * the success or failure callback the caller supplies.
 */
namespace ZenviRen
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using MVTCG.Network;
    using Melvezo;

    public class BoosterModule : Module
    {
        /// <summary>
        /// Filled by injection; UseTicket by name and GetTicketList read ticket rows from it.
        /// </summary>
        [Injection]
        ServerDataModule serverData;

        public static readonly string TICKET_NAME = "G1_VIP";

        public class UseTicketCall : MessageBase
        {
            public string DisplayName { get; set; }
            public string TicketName { get; set; }
        }

        /// <summary>
        /// Handles a use request by ticket name; each result array is read as a kind in element 0,
        /// and for "card" entries element 1 is collected into a local token list.
        /// </summary>
        [Handler]
        void OnHandle(UseTicketCall msg)
        {
            var key = msg.TicketName;
           UseTicket(
                key,
                results =>
                {
                    var tokens = new List<string>();

                    foreach (var result in results)
                    {
                        var kind = result[0];

                        if (kind == "card")
                        {
                            tokens.Add(result[1]);
                        }
                        else if (kind == "leader")
                        {
                        }
                    }
                },
                () => { });
        }

        public void UseTicket(string key, Action<List<string[]>> sucessAction, Action failAction)
        {
            var tickets = serverData.User.BoosterTicket.ReadAll()
                .Where(x => x.name.Equals(key))
                .ToList();

            // When no row matches the name, no RPC is sent and neither callback runs.
            if (tickets.Count > 0)
            {
                // Only the first matching row is spent; any other rows with the same name stay for
                // later calls.
                var ticket = tickets.First();
                var ticketId = ticket.RowId;

                RPCModule rpc = GameSystem.FindModule<RPCModule>();
                rpc.Booster.UseTicketAsync(
                    ticketId,
                    result =>
                    {
                        sucessAction.Invoke(result.parcel.Data);
                    },
                    result =>
                    {
                        // The failure callback runs before the error is logged with the server's
                        // message.
                        failAction.Invoke();
                        Trace.Error("UseTicketAsync is Failed:" + result.msg);
                    }
                );
            }
        }

        public void UseTicket(long ticketId, Action<List<string[]>> sucessAction, Action failAction)
        {
            RPCModule rpc = GameSystem.FindModule<RPCModule>();
            rpc.Booster.UseTicketAsync(
                ticketId,
                result =>
                {
                    var data = result.parcel.Data;
                    sucessAction.Invoke(data);
                },
                result =>
                {
                    failAction.Invoke();
                    Trace.Error("UseTicketAsync is Failed:" + result.msg);
                }
            );
        }
        
        /// <summary>
        /// Counts held tickets per name, one per row: rows named A, A and B give A=2 and B=1.
        /// </summary>
        public Dictionary<string, int> GetTicketList()
        {
            var result = new Dictionary<string, int>();

            var tickets = serverData.User.BoosterTicket.ReadAll();
            foreach (var t in tickets)
            {
                var name = t.name;

                if (!result.ContainsKey(name))
                {
                    result.Add(name, 0);
                }
                result[name] = result[name] + 1;
            }

            return result;
        }
    }
}
