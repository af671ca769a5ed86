/*
 * Gives client code typed entry points for the remote Guild calls: creating and configuring a
 * guild, join requests, membership changes, ranks, syncing and search. Every method puts its
 * parameters, in declared order, into the matching Guild_*.Arg and hands it, with the service name
 * "Guild" and the call's own name, to the connection's Send or SendAsync. Synchronous forms return
 * the typed Ret. Async forms return void and route the outcome to a success callback or a
 * LogicError callback. No parameter is validated or transformed on this side, and the handler
 * itself enforces no order between calls.
 */
namespace ZenviRen.Protocol
{
    using System;
    
    public partial class SilvervineRPC
    {
        public partial class GuildHandler
        {
            /// <summary>
            /// Every Guild call goes through this field. The constructor sets it without a null
            /// check, so a null connection surfaces only on the first call, as a
            /// NullReferenceException.
            /// </summary>
            private ISilvervineConnection connection;

            /// <summary>
            /// NoInlining on every method shown here keeps each one as a separate, non-inlined
            /// frame.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public GuildHandler(ISilvervineConnection connection)
            {
                // The reference is kept as passed in. Nothing in this class disposes it.
                this.connection = connection;
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public Guild_Create.Ret Create(string name, string emblem, string region, bool open, System.Nullable<int> minLevel, System.Nullable<int> maxLevel)
            {
                // Arguments are passed positionally as name, emblem, region, open, minLevel,
                // maxLevel. The first three are all strings, so swapping two of them still
                // compiles. A null minLevel or maxLevel is passed as null, and the pair is not
                // compared here: minLevel 30 with maxLevel 10 goes out as 30 and 10.
                return this.connection.Send<Guild_Create.Arg, Guild_Create.Ret>("Guild", "Create", new Guild_Create.Arg(name, emblem, region, open, minLevel, maxLevel));
            }
        
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public void CreateAsync(string name, string emblem, string region, bool open, System.Nullable<int> minLevel, System.Nullable<int> maxLevel, Action<Guild_Create.Ret> callback, Action<LogicError> errorCallback)
            {
                // Takes the same six values in the same order as Create and hands them to
                // SendAsync. The result arrives through callback, or through errorCallback as a
                // LogicError.
                this.connection.SendAsync<Guild_Create.Arg, Guild_Create.Ret>("Guild", "Create", new Guild_Create.Arg(name, emblem, region, open, minLevel, maxLevel), callback, errorCallback);
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public Guild_SetOption.Ret SetOption(string emblem, string region, bool open, System.Nullable<int> minLevel, System.Nullable<int> maxLevel, string notice)
            {
                // The Arg order differs from Create. The guild name is absent, and notice comes
                // last after maxLevel. A call copied from Create therefore does not line up
                // parameter for parameter. Only Rename sends a new guild name.
                return this.connection.Send<Guild_SetOption.Arg, Guild_SetOption.Ret>("Guild", "SetOption", new Guild_SetOption.Arg(emblem, region, open, minLevel, maxLevel, notice));
            }
        
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public void SetOptionAsync(string emblem, string region, bool open, System.Nullable<int> minLevel, System.Nullable<int> maxLevel, string notice, Action<Guild_SetOption.Ret> callback, Action<LogicError> errorCallback)
            {
                // The asynchronous form of SetOption. It uses the same six values in the same
                // order, including the trailing notice.
                this.connection.SendAsync<Guild_SetOption.Arg, Guild_SetOption.Ret>("Guild", "SetOption", new Guild_SetOption.Arg(emblem, region, open, minLevel, maxLevel, notice), callback, errorCallback);
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public Guild_RequestJoin.Ret RequestJoin(string account, string comment)
            {
                // account and comment are both strings placed in that order, so swapping them
                // compiles without error. Neither is checked for null or emptiness.
                return this.connection.Send<Guild_RequestJoin.Arg, Guild_RequestJoin.Ret>("Guild", "RequestJoin", new Guild_RequestJoin.Arg(account, comment));
            }
        
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public void RequestJoinAsync(string account, string comment, Action<Guild_RequestJoin.Ret> callback, Action<LogicError> errorCallback)
            {
                // The asynchronous form of RequestJoin, with the same two strings in the same
                // order.
                this.connection.SendAsync<Guild_RequestJoin.Arg, Guild_RequestJoin.Ret>("Guild", "RequestJoin", new Guild_RequestJoin.Arg(account, comment), callback, errorCallback);
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public Guild_CancelRequestJoin.Ret CancelRequestJoin()
            {
                // Sends an empty Arg, so the request carries no guild or user name. This class
                // adds no identity to it.
                return this.connection.Send<Guild_CancelRequestJoin.Arg, Guild_CancelRequestJoin.Ret>("Guild", "CancelRequestJoin", new Guild_CancelRequestJoin.Arg());
            }
        
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public void CancelRequestJoinAsync(Action<Guild_CancelRequestJoin.Ret> callback, Action<LogicError> errorCallback)
            {
                // The asynchronous form of CancelRequestJoin, which also sends an empty Arg.
                this.connection.SendAsync<Guild_CancelRequestJoin.Arg, Guild_CancelRequestJoin.Ret>("Guild", "CancelRequestJoin", new Guild_CancelRequestJoin.Arg(), callback, errorCallback);
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public Guild_Disband.Ret Disband()
            {
                // Disband takes no arguments and asks for no confirmation here. A single call
                // sends the request.
                return this.connection.Send<Guild_Disband.Arg, Guild_Disband.Ret>("Guild", "Disband", new Guild_Disband.Arg());
            }
        
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public void DisbandAsync(Action<Guild_Disband.Ret> callback, Action<LogicError> errorCallback)
            {
                // Sends the same empty Disband request through SendAsync, with no confirmation
                // step in this class.
                this.connection.SendAsync<Guild_Disband.Arg, Guild_Disband.Ret>("Guild", "Disband", new Guild_Disband.Arg(), callback, errorCallback);
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public Guild_AcceptJoin.Ret AcceptJoin(string userName)
            {
                // userName is passed unchanged. AcceptJoin, RejectJoin and Kick share this
                // single-string Arg shape and differ only in names and types.
                return this.connection.Send<Guild_AcceptJoin.Arg, Guild_AcceptJoin.Ret>("Guild", "AcceptJoin", new Guild_AcceptJoin.Arg(userName));
            }
        
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public void AcceptJoinAsync(string userName, Action<Guild_AcceptJoin.Ret> callback, Action<LogicError> errorCallback)
            {
                // The asynchronous form of AcceptJoin.
                this.connection.SendAsync<Guild_AcceptJoin.Arg, Guild_AcceptJoin.Ret>("Guild", "AcceptJoin", new Guild_AcceptJoin.Arg(userName), callback, errorCallback);
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public Guild_RejectJoin.Ret RejectJoin(string userName)
            {
                // Sends the same one-name Arg shape as AcceptJoin under the name "RejectJoin".
                return this.connection.Send<Guild_RejectJoin.Arg, Guild_RejectJoin.Ret>("Guild", "RejectJoin", new Guild_RejectJoin.Arg(userName));
            }
        
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public void RejectJoinAsync(string userName, Action<Guild_RejectJoin.Ret> callback, Action<LogicError> errorCallback)
            {
                // The asynchronous form of RejectJoin. It returns nothing and reports through the
                // two delegates.
                this.connection.SendAsync<Guild_RejectJoin.Arg, Guild_RejectJoin.Ret>("Guild", "RejectJoin", new Guild_RejectJoin.Arg(userName), callback, errorCallback);
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public Guild_Quit.Ret Quit()
            {
                // Quit, like Disband, sends an empty Arg. Only the call name distinguishes the two
                // requests.
                return this.connection.Send<Guild_Quit.Arg, Guild_Quit.Ret>("Guild", "Quit", new Guild_Quit.Arg());
            }
        
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public void QuitAsync(Action<Guild_Quit.Ret> callback, Action<LogicError> errorCallback)
            {
                // The asynchronous form of Quit.
                this.connection.SendAsync<Guild_Quit.Arg, Guild_Quit.Ret>("Guild", "Quit", new Guild_Quit.Arg(), callback, errorCallback);
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public Guild_Kick.Ret Kick(string userName)
            {
                // Kick forwards the user name as is. Whether the caller may remove that member is
                // not checked in this class.
                return this.connection.Send<Guild_Kick.Arg, Guild_Kick.Ret>("Guild", "Kick", new Guild_Kick.Arg(userName));
            }
        
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public void KickAsync(string userName, Action<Guild_Kick.Ret> callback, Action<LogicError> errorCallback)
            {
                // The asynchronous form of Kick, with the same unchecked userName.
                this.connection.SendAsync<Guild_Kick.Arg, Guild_Kick.Ret>("Guild", "Kick", new Guild_Kick.Arg(userName), callback, errorCallback);
            }
            /// <summary>
            /// SetRank is the only call here whose Arg takes an enum value next to the user name.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public Guild_SetRank.Ret SetRank(string userName, EvtaRel.GuildRank rank)
            {
                // rank is a EvtaRel.GuildRank value; whether the caller may assign that rank is
                // decided by the server.
                return this.connection.Send<Guild_SetRank.Arg, Guild_SetRank.Ret>("Guild", "SetRank", new Guild_SetRank.Arg(userName, rank));
            }
        
            /// <summary>
            /// userName and rank go into the Arg in the same order as in SetRank.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public void SetRankAsync(string userName, EvtaRel.GuildRank rank, Action<Guild_SetRank.Ret> callback, Action<LogicError> errorCallback)
            {
                this.connection.SendAsync<Guild_SetRank.Arg, Guild_SetRank.Ret>("Guild", "SetRank", new Guild_SetRank.Arg(userName, rank), callback, errorCallback);
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public Guild_Rename.Ret Rename(string newName)
            {
                // newName is the only value sent. It is not trimmed, length-checked or compared
                // with the current name.
                return this.connection.Send<Guild_Rename.Arg, Guild_Rename.Ret>("Guild", "Rename", new Guild_Rename.Arg(newName));
            }
        
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public void RenameAsync(string newName, Action<Guild_Rename.Ret> callback, Action<LogicError> errorCallback)
            {
                // The asynchronous form of Rename, with the same unchecked newName.
                this.connection.SendAsync<Guild_Rename.Arg, Guild_Rename.Ret>("Guild", "Rename", new Guild_Rename.Arg(newName), callback, errorCallback);
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public Guild_Sync.Ret Sync(int guildMemberVersion)
            {
                // guildMemberVersion is passed through unchanged: 0 is sent as 0 and a negative
                // value as itself. This class keeps no version number of its own between calls.
                return this.connection.Send<Guild_Sync.Arg, Guild_Sync.Ret>("Guild", "Sync", new Guild_Sync.Arg(guildMemberVersion));
            }
        
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public void SyncAsync(int guildMemberVersion, Action<Guild_Sync.Ret> callback, Action<LogicError> errorCallback)
            {
                // The asynchronous form of Sync. The caller supplies the version each time,
                // because the handler stores none.
                this.connection.SendAsync<Guild_Sync.Arg, Guild_Sync.Ret>("Guild", "Sync", new Guild_Sync.Arg(guildMemberVersion), callback, errorCallback);
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public Guild_GetOnlineMemberList.Ret GetOnlineMemberList()
            {
                // Sends an empty Arg. The online-member result comes back as the typed Ret.
                return this.connection.Send<Guild_GetOnlineMemberList.Arg, Guild_GetOnlineMemberList.Ret>("Guild", "GetOnlineMemberList", new Guild_GetOnlineMemberList.Arg());
            }
        
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public void GetOnlineMemberListAsync(Action<Guild_GetOnlineMemberList.Ret> callback, Action<LogicError> errorCallback)
            {
                // The asynchronous form of GetOnlineMemberList.
                this.connection.SendAsync<Guild_GetOnlineMemberList.Arg, Guild_GetOnlineMemberList.Ret>("Guild", "GetOnlineMemberList", new Guild_GetOnlineMemberList.Arg(), callback, errorCallback);
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public Guild_GetMemberStatusList.Ret GetMemberStatusList()
            {
                // Also sends an empty Arg, but under the name "GetMemberStatusList", so it is a
                // separate request from GetOnlineMemberList.
                return this.connection.Send<Guild_GetMemberStatusList.Arg, Guild_GetMemberStatusList.Ret>("Guild", "GetMemberStatusList", new Guild_GetMemberStatusList.Arg());
            }
        
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public void GetMemberStatusListAsync(Action<Guild_GetMemberStatusList.Ret> callback, Action<LogicError> errorCallback)
            {
                // The asynchronous form of GetMemberStatusList.
                this.connection.SendAsync<Guild_GetMemberStatusList.Arg, Guild_GetMemberStatusList.Ret>("Guild", "GetMemberStatusList", new Guild_GetMemberStatusList.Arg(), callback, errorCallback);
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public Guild_Search.Ret Search(string keyword)
            {
                // keyword goes out unchanged, with no trimming or minimum length, so an empty
                // string is sent as an empty string.
                return this.connection.Send<Guild_Search.Arg, Guild_Search.Ret>("Guild", "Search", new Guild_Search.Arg(keyword));
            }
        
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public void SearchAsync(string keyword, Action<Guild_Search.Ret> callback, Action<LogicError> errorCallback)
            {
                // The asynchronous form of Search, with the same unmodified keyword.
                this.connection.SendAsync<Guild_Search.Arg, Guild_Search.Ret>("Guild", "Search", new Guild_Search.Arg(keyword), callback, errorCallback);
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public Guild_SearchRecommended.Ret SearchRecommended()
            {
                // Sends no search terms. Any choice of recommended guilds is made outside this
                // handler.
                return this.connection.Send<Guild_SearchRecommended.Arg, Guild_SearchRecommended.Ret>("Guild", "SearchRecommended", new Guild_SearchRecommended.Arg());
            }
        
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public void SearchRecommendedAsync(Action<Guild_SearchRecommended.Ret> callback, Action<LogicError> errorCallback)
            {
                // The asynchronous form of SearchRecommended, and the last call in this handler.
                this.connection.SendAsync<Guild_SearchRecommended.Arg, Guild_SearchRecommended.Ret>("Guild", "SearchRecommended", new Guild_SearchRecommended.Arg(), callback, errorCallback);
            }
        }
    }
}
