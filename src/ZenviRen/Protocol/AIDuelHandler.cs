/*
 * Wraps the AIDuel remote service. Each method packs its parameters into a new Arg object and
 * sends it through the shared connection, addressed by "AIDuel" and an operation name. Start and
 * Finish each come in two forms: the blocking form returns the Ret, and the Async form passes the
 * Ret to callback or a LogicError to errorCallback.
 */
using System;
using UnityEngine;
using EvtaRel;


namespace ZenviRen.Protocol
{
    public partial class SilvervineRPC
    {
        public class AIDuelHandler
        {
            /// <summary>
            /// This is the handler's only state. It is set once in the constructor and read by
            /// every call.
            /// </summary>
            ISilvervineConnection connection;
            public AIDuelHandler(ISilvervineConnection connection)
            {
                this.connection = connection;
            }

            public AIDuel_Start.Ret Start(int deckIndex, LeaderName aiLeaderName, string aiDeckString)
            {
                return connection.Send<AIDuel_Start.Arg, AIDuel_Start.Ret>("AIDuel", "Start", new AIDuel_Start.Arg(deckIndex, aiLeaderName, aiDeckString));
            }

            public void StartAsync(int deckIndex, LeaderName aiLeaderName, string aiDeckString, Action<AIDuel_Start.Ret> callback, Action<LogicError> errorCallback)
            {
                connection.SendAsync<AIDuel_Start.Arg, AIDuel_Start.Ret>("AIDuel", "Start", new AIDuel_Start.Arg(deckIndex, aiLeaderName, aiDeckString), callback, errorCallback);
            }

            public AIDuel_Finish.Ret Finish()
            {
                return connection.Send<AIDuel_Finish.Arg, AIDuel_Finish.Ret>("AIDuel", "Finish", new AIDuel_Finish.Arg());
            }

            public void FinishAsync(Action<AIDuel_Finish.Ret> callback, Action<LogicError> errorCallback)
            {
                connection.SendAsync<AIDuel_Finish.Arg, AIDuel_Finish.Ret>("AIDuel", "Finish", new AIDuel_Finish.Arg(), callback, errorCallback);
            }
        }
    }
}
