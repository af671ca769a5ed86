/*
 * Thin RPC wrappers for the EventStage and Receipt categories. Each method builds the matching Arg
 * object from its parameters and forwards it, with the category and method names, to the
 * connection. Most operations come in pairs: one returns the Ret from Send, the other passes it to
 * a callback through SendAsync along with an error callback. In this file, Start is offered only
 * in the callback form.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using SilvervineServerEngine;

namespace ZenviRen.Protocol
{
    public partial class SilvervineRPC
    {
        public partial class EventStageHandler
        {
            /// <summary>
            /// Goes out as category "EventStage" and method "Start"; the Ret is delivered to
            /// callback, and LogicError to errorCallback.
            /// </summary>
            public void StartAsync(string eventStageId, int deckIndex, System.Action<EventStage_Start.Ret> callback, System.Action<LogicError> errorCallback)
            {
                connection.SendAsync<EventStage_Start.Arg, EventStage_Start.Ret>("EventStage", "Start", new EventStage_Start.Arg(eventStageId, deckIndex), callback, errorCallback);
            }


            /// <summary>
            /// Returns the Ret produced by the connection's Send instead of using callbacks.
            /// </summary>
            public EventStage_Finish.Ret Finish(string eventStageId, DuelFinishRecord finishRecord, List<bool> stars)
            {
                return connection.Send<EventStage_Finish.Arg, EventStage_Finish.Ret>("EventStage", "Finish", new EventStage_Finish.Arg(eventStageId, finishRecord, stars));
            }


            /// <summary>
            /// Builds the same Arg as Finish; only the way the Ret is delivered differs.
            /// </summary>
            public void FinishAsync(string eventStageId, DuelFinishRecord finishRecord, List<bool> stars, System.Action<EventStage_Finish.Ret> callback, System.Action<LogicError> errorCallback)
            {
                connection.SendAsync<EventStage_Finish.Arg, EventStage_Finish.Ret>("EventStage", "Finish", new EventStage_Finish.Arg(eventStageId, finishRecord, stars), callback, errorCallback);
            }


            /// <summary>
            /// Cancel takes no parameters, so an empty Arg is sent.
            /// </summary>
            public EventStage_Cancel.Ret Cancel()
            {
                return connection.Send<EventStage_Cancel.Arg, EventStage_Cancel.Ret>("EventStage", "Cancel", new EventStage_Cancel.Arg());
            }


            public void CancelAsync(System.Action<EventStage_Cancel.Ret> callback, System.Action<LogicError> errorCallback)
            {
                connection.SendAsync<EventStage_Cancel.Arg, EventStage_Cancel.Ret>("EventStage", "Cancel", new EventStage_Cancel.Arg(), callback, errorCallback);
            }
        }


        /// <summary>
        /// Forwards Receipt calls to the connection given at construction; it keeps no other state.
        /// </summary>
        public class ReceiptHandler
        {
            private ISilvervineConnection connection;



            public ReceiptHandler(ISilvervineConnection connection)
            {
                this.connection = connection;
            }


            /// <summary>
            ///     지정된 id들을 가진 receipt 를 제거합니다.
            /// </summary>
            public Receipt_Remove.Ret Remove(List<long> mailIds)
            {
                // Passes the id list through unchanged inside Receipt_Remove.Arg.
                return connection.Send<Receipt_Remove.Arg, Receipt_Remove.Ret>("Receipt", "Remove", new Receipt_Remove.Arg(mailIds));
            }


            /// <summary>
            ///     지정된 id들을 가진 receipt 를 제거합니다.
            /// </summary>
            public void RemoveAsync(List<long> mailIds, Action<Receipt_Remove.Ret> callback, Action<LogicError> errorCallback)
            {
                connection.SendAsync<Receipt_Remove.Arg, Receipt_Remove.Ret>("Receipt", "Remove", new Receipt_Remove.Arg(mailIds), callback, errorCallback);
            }

            /// <summary>
            ///     유저가 볼수 있는 신청 목록들을 받아옵니다.
            /// </summary>
            public Receipt_Sync.Ret Sync()
            {
                return connection.Send<Receipt_Sync.Arg, Receipt_Sync.Ret>("Receipt", "Sync", new Receipt_Sync.Arg());
            }


            /// <summary>
            ///     유저가 볼수 있는 신청 목록들을 받아옵니다.
            /// </summary>
            public void SyncAsync(Action<Receipt_Sync.Ret> callback, Action<LogicError> errorCallback)
            {
                // Sends an empty Arg; the listed entries come back inside Receipt_Sync.Ret passed
                // to callback.
                connection.SendAsync<Receipt_Sync.Arg, Receipt_Sync.Ret>("Receipt", "Sync", new Receipt_Sync.Arg(), callback, errorCallback);
            }
        }
    }
}
