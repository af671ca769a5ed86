/*
 * Gives client code typed entry points for the remote Friend calls. Each method puts its arguments
 * into the matching Friend_*.Arg object and passes it, with the fixed service name "Friend" and
 * the call's own name, to the stored ISilvervineConnection. Every call comes in two forms. The
 * synchronous form returns whatever Send yields as the typed Ret. The Async form returns nothing
 * and forwards a success callback and a LogicError callback to SendAsync. The handler holds no
 * state besides the connection, so it imposes no order between calls.
 */
namespace ZenviRen.Protocol
{
    using System;
    
    public partial class SilvervineRPC
    {
        /// <summary>
        /// Built around a single connection, this class only forwards Friend calls and does no
        /// caching, retrying or validation of its own.
        /// </summary>
        public class FriendHandler
        {
            /// <summary>
            /// This is the handler's only state. The constructor sets it and nothing in this class
            /// reassigns it. Every method dereferences it, so a handler built with null throws
            /// NullReferenceException on its first call rather than at construction.
            /// </summary>
            private ISilvervineConnection connection;

            /// <summary>
            /// NoInlining on the constructor and on every method stops the JIT from inlining them,
            /// so each one keeps its own stack frame.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public FriendHandler(ISilvervineConnection connection)
            {
                // The connection is stored as given, with no null check. Nothing here disposes it
                // or takes ownership of it.
                this.connection = connection;
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public Friend_InviteFriend.Ret InviteFriend(string targetUserName)
            {
                // targetUserName goes into the Arg unchanged, including null or empty strings. The
                // result is exactly the Ret that Send returns for the "Friend"/"InviteFriend"
                // pair.
                return this.connection.Send<Friend_InviteFriend.Arg, Friend_InviteFriend.Ret>("Friend", "InviteFriend", new Friend_InviteFriend.Arg(targetUserName));
            }
        
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public void InviteFriendAsync(string targetUserName, Action<Friend_InviteFriend.Ret> callback, Action<LogicError> errorCallback)
            {
                // Sends the same request as InviteFriend but returns void. The outcome reaches the
                // caller only through callback as a Ret, or through errorCallback as a LogicError,
                // whichever SendAsync invokes.
                this.connection.SendAsync<Friend_InviteFriend.Arg, Friend_InviteFriend.Ret>("Friend", "InviteFriend", new Friend_InviteFriend.Arg(targetUserName), callback, errorCallback);
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public Friend_CancelInviteFriend.Ret CancelInviteFriend(string targetUserName)
            {
                // This class does not check that an earlier InviteFriend was sent for this name.
                // The call goes out regardless, and the Ret carries whatever comes back.
                return this.connection.Send<Friend_CancelInviteFriend.Arg, Friend_CancelInviteFriend.Ret>("Friend", "CancelInviteFriend", new Friend_CancelInviteFriend.Arg(targetUserName));
            }
        
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public void CancelInviteFriendAsync(string targetUserName, Action<Friend_CancelInviteFriend.Ret> callback, Action<LogicError> errorCallback)
            {
                // The asynchronous counterpart of CancelInviteFriend, with the same Arg, the same
                // names and the same callback split as the other Async methods.
                this.connection.SendAsync<Friend_CancelInviteFriend.Arg, Friend_CancelInviteFriend.Ret>("Friend", "CancelInviteFriend", new Friend_CancelInviteFriend.Arg(targetUserName), callback, errorCallback);
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public Friend_AcceptFriend.Ret AcceptFriend(string invitingUserName)
            {
                // The one string parameter becomes the Arg's only constructor argument. The same
                // shape is used by RejectFriend, so sending a name to the wrong one of the two
                // still compiles.
                return this.connection.Send<Friend_AcceptFriend.Arg, Friend_AcceptFriend.Ret>("Friend", "AcceptFriend", new Friend_AcceptFriend.Arg(invitingUserName));
            }
        
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public void AcceptFriendAsync(string invitingUserName, Action<Friend_AcceptFriend.Ret> callback, Action<LogicError> errorCallback)
            {
                // Delivers the AcceptFriend outcome through callback or errorCallback rather than
                // as a return value.
                this.connection.SendAsync<Friend_AcceptFriend.Arg, Friend_AcceptFriend.Ret>("Friend", "AcceptFriend", new Friend_AcceptFriend.Arg(invitingUserName), callback, errorCallback);
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public Friend_RejectFriend.Ret RejectFriend(string invitingUserName)
            {
                // Uses the same single-name Arg shape as AcceptFriend but with the name
                // "RejectFriend". The two calls differ here only in those strings and types.
                return this.connection.Send<Friend_RejectFriend.Arg, Friend_RejectFriend.Ret>("Friend", "RejectFriend", new Friend_RejectFriend.Arg(invitingUserName));
            }
        
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public void RejectFriendAsync(string invitingUserName, Action<Friend_RejectFriend.Ret> callback, Action<LogicError> errorCallback)
            {
                // The asynchronous form of RejectFriend. Its result comes only through the two
                // delegates.
                this.connection.SendAsync<Friend_RejectFriend.Arg, Friend_RejectFriend.Ret>("Friend", "RejectFriend", new Friend_RejectFriend.Arg(invitingUserName), callback, errorCallback);
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public Friend_DeleteFriend.Ret DeleteFriend(string targetUserName)
            {
                // DeleteFriend passes targetUserName as is. Nothing on this side checks whether
                // that user is currently a friend.
                return this.connection.Send<Friend_DeleteFriend.Arg, Friend_DeleteFriend.Ret>("Friend", "DeleteFriend", new Friend_DeleteFriend.Arg(targetUserName));
            }
        
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public void DeleteFriendAsync(string targetUserName, Action<Friend_DeleteFriend.Ret> callback, Action<LogicError> errorCallback)
            {
                // The asynchronous form of DeleteFriend, with the same Arg and names.
                this.connection.SendAsync<Friend_DeleteFriend.Arg, Friend_DeleteFriend.Ret>("Friend", "DeleteFriend", new Friend_DeleteFriend.Arg(targetUserName), callback, errorCallback);
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public Friend_SyncFriend.Ret SyncFriend()
            {
                // Takes no parameters. A fresh empty Arg is built on every call, so repeated calls
                // send identical requests.
                return this.connection.Send<Friend_SyncFriend.Arg, Friend_SyncFriend.Ret>("Friend", "SyncFriend", new Friend_SyncFriend.Arg());
            }
        
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public void SyncFriendAsync(Action<Friend_SyncFriend.Ret> callback, Action<LogicError> errorCallback)
            {
                // Like SyncFriend, this builds a new empty Arg each time and routes the reply to
                // callback or errorCallback.
                this.connection.SendAsync<Friend_SyncFriend.Arg, Friend_SyncFriend.Ret>("Friend", "SyncFriend", new Friend_SyncFriend.Arg(), callback, errorCallback);
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public Friend_GetOnlineFriendList.Ret GetOnlineFriendList()
            {
                // Also sends an argument-free Arg. Any filtering of the list happens outside this
                // handler.
                return this.connection.Send<Friend_GetOnlineFriendList.Arg, Friend_GetOnlineFriendList.Ret>("Friend", "GetOnlineFriendList", new Friend_GetOnlineFriendList.Arg());
            }
        
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public void GetOnlineFriendListAsync(Action<Friend_GetOnlineFriendList.Ret> callback, Action<LogicError> errorCallback)
            {
                // The asynchronous form of GetOnlineFriendList.
                this.connection.SendAsync<Friend_GetOnlineFriendList.Arg, Friend_GetOnlineFriendList.Ret>("Friend", "GetOnlineFriendList", new Friend_GetOnlineFriendList.Arg(), callback, errorCallback);
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public Friend_RequestCandidates.Ret RequestCandidates(int maxCount)
            {
                // maxCount is forwarded without range checking. A value of 0 or a negative number
                // is sent exactly as given, and 20 arrives as 20.
                return this.connection.Send<Friend_RequestCandidates.Arg, Friend_RequestCandidates.Ret>("Friend", "RequestCandidates", new Friend_RequestCandidates.Arg(maxCount));
            }
        
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public void RequestCandidatesAsync(int maxCount, Action<Friend_RequestCandidates.Ret> callback, Action<LogicError> errorCallback)
            {
                // Same unchecked maxCount as RequestCandidates. The result comes back through the
                // delegates instead of being returned.
                this.connection.SendAsync<Friend_RequestCandidates.Arg, Friend_RequestCandidates.Ret>("Friend", "RequestCandidates", new Friend_RequestCandidates.Arg(maxCount), callback, errorCallback);
            }
            
        }
    }
}
