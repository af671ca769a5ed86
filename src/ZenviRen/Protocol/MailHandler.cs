/*
 * Stubs for the Mail service: removing mails, syncing, and delivering parcels either one at a time
 * or in a batch. Each call builds a new Arg and sends it with "Mail" and the operation name over
 * the connection. The caller either blocks for the Ret or receives it through callback, with
 * failures going to errorCallback.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using EvtaRel;


namespace ZenviRen.Protocol
{
    public partial class SilvervineRPC
    {
        public class MailHandler
        {
            /// <summary>
            /// Set only in the constructor and shared by all eight methods.
            /// </summary>
            ISilvervineConnection connection;
            public MailHandler(ISilvervineConnection connection)
            {
                this.connection = connection;
            }

            /// <summary>
            /// Takes a list of ids so that several mails are handled in one request. The list is
            /// handed to the Arg constructor with no null or empty check here.
            /// </summary>
            public Mail_Remove.Ret Remove(List<long> mailIds)
            {
                return connection.Send<Mail_Remove.Arg, Mail_Remove.Ret>("Mail", "Remove", new Mail_Remove.Arg(mailIds));
            }

            public void RemoveAsync(List<long> mailIds, Action<Mail_Remove.Ret> callback, Action<LogicError> errorCallback)
            {
                connection.SendAsync<Mail_Remove.Arg, Mail_Remove.Ret>("Mail", "Remove", new Mail_Remove.Arg(mailIds), callback, errorCallback);
            }

            public Mail_Sync.Ret Sync()
            {
                return connection.Send<Mail_Sync.Arg, Mail_Sync.Ret>("Mail", "Sync", new Mail_Sync.Arg());
            }

            public void SyncAsync(Action<Mail_Sync.Ret> callback, Action<LogicError> errorCallback)
            {
                connection.SendAsync<Mail_Sync.Arg, Mail_Sync.Ret>("Mail", "Sync", new Mail_Sync.Arg(), callback, errorCallback);
            }

            public Mail_DeliverParcel.Ret DeliverParcel(long mailId)
            {
                return connection.Send<Mail_DeliverParcel.Arg, Mail_DeliverParcel.Ret>("Mail", "DeliverParcel", new Mail_DeliverParcel.Arg(mailId));
            }

            public void DeliverParcelAsync(long mailId, Action<Mail_DeliverParcel.Ret> callback, Action<LogicError> errorCallback)
            {
                connection.SendAsync<Mail_DeliverParcel.Arg, Mail_DeliverParcel.Ret>("Mail", "DeliverParcel", new Mail_DeliverParcel.Arg(mailId), callback, errorCallback);
            }

            /// <summary>
            /// Batch form of DeliverParcel: one request carries every id in mailIds instead of one
            /// call per mail.
            /// </summary>
            public Mail_DeliverParcelMany.Ret DeliverParcelMany(List<long> mailIds)
            {
                return connection.Send<Mail_DeliverParcelMany.Arg, Mail_DeliverParcelMany.Ret>("Mail", "DeliverParcelMany", new Mail_DeliverParcelMany.Arg(mailIds));
            }

            public void DeliverParcelManyAsync(List<long> mailIds, Action<Mail_DeliverParcelMany.Ret> callback, Action<LogicError> errorCallback)
            {
                connection.SendAsync<Mail_DeliverParcelMany.Arg, Mail_DeliverParcelMany.Ret>("Mail", "DeliverParcelMany", new Mail_DeliverParcelMany.Arg(mailIds), callback, errorCallback);
            }
        }
    }
}
