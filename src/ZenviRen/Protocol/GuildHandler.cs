/*
 * Adds Guild service calls to the partial GuildHandler. Each request goes through the handler's
 * connection field, either as a blocking call or with success and error callbacks.
 */
using System;
using UnityEngine;
using EvtaRel;


namespace ZenviRen.Protocol
{
    public partial class SilvervineRPC
    {
        public partial class GuildHandler
        {
            /// <summary>
            /// Sends a parameterless Arg. The Async form below uses the same service name,
            /// operation name and argument.
            /// </summary>
            public Guild_SyncAccount.Ret SyncAccount()
            {
                return connection.Send<Guild_SyncAccount.Arg, Guild_SyncAccount.Ret>("Guild", "SyncAccount", new Guild_SyncAccount.Arg());
            }

            public void SyncAccountAsync(Action<Guild_SyncAccount.Ret> callback, Action<LogicError> errorCallback)
            {
                connection.SendAsync<Guild_SyncAccount.Arg, Guild_SyncAccount.Ret>("Guild", "SyncAccount", new Guild_SyncAccount.Arg(), callback, errorCallback);
            }

            /// <summary>
            /// Names the new leader by user name string rather than by id, and forwards it without
            /// any checks.
            /// </summary>
            public Guild_SetNewLeader.Ret SetNewLeader(string userName)
            {
                return connection.Send<Guild_SetNewLeader.Arg, Guild_SetNewLeader.Ret>("Guild", "SetNewLeader", new Guild_SetNewLeader.Arg(userName));
            }

            public void SetNewLeaderAsync(string userName, Action<Guild_SetNewLeader.Ret> callback, Action<LogicError> errorCallback)
            {
                connection.SendAsync<Guild_SetNewLeader.Arg, Guild_SetNewLeader.Ret>("Guild", "SetNewLeader", new Guild_SetNewLeader.Arg(userName), callback, errorCallback);
            }
        }
    }
}
