/*
 * Exposes friend operations in two ways: it reads friend and friend-request rows from the injected
 * server data, and it calls the RPC module's Friend service to invite, accept, cancel, reject,
 * delete, sync and list online friends. Each RPC wrapper looks up the RPC module at call time and
 * maps the outcome onto caller-supplied callbacks, passing only the error message on failure. Two
 * handlers react to incoming invitation and acceptance messages by re-syncing friend data and then
 * dispatching a UI list refresh. A query handler answers whether any pending incoming request
 * exists.
 */
using Melvezo;
using System;
using System.Collections.Generic;
using System.Linq;
using ZenviRen.Protocol;
using MVTCG.Network;
using UnityEngine;

namespace ZenviRen
{
    class FriendModule : Module
    {
        /// <summary>
        /// Filled by injection. Every local read below goes through it, so it must be set before
        /// any Pull method or the query handler runs.
        /// </summary>
        [Injection]
        ServerDataModule serverData;

        /// <summary>
        /// Status value matched by ReadFriendRequest to select the rows returned by
        /// PullSendRequestList.
        /// </summary>
        readonly string invite = "Invite";
        /// <summary>
        /// Status value matched to select the rows returned by PullFriendRequestList, which the
        /// query handler also checks.
        /// </summary>
        readonly string invited = "Invited";

        #region PullFriendList
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public IEnumerable<FriendRow> PullFriendList()
        {
            // Returns the rows already held in serverData and makes no network call.
            return serverData.User.Friend.ReadAll();
        }
        #endregion

        #region PullRecommendFriendList
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void PullRecommendFriendList(int recommendCount, Action<List<string>> successCallback)
        {
            var rpc = GameSystem.FindModule<RPCModule>();
            // recommendCount is forwarded unchanged, and on success only the candidate user names
            // reach the caller.
            rpc.Friend.RequestCandidatesAsync(recommendCount, (result) =>
            {
                successCallback(result.candidateUserNames);
            }, (result) =>
            {

            });
        }
        #endregion

        #region PullFriendRequestList
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public IEnumerable<FriendRequestRow> PullFriendRequestList()
        {
            return ReadFriendRequest(invited);
        }
        #endregion

        #region PullSendRequestList
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public IEnumerable<FriendRequestRow> PullSendRequestList()
        {
            return ReadFriendRequest(invite);
        }
        #endregion

        #region ReadFriendRequest
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public IEnumerable<FriendRequestRow> ReadFriendRequest(string status)
        {
            // The filter is lazy, so rows are read and compared only when the result is
            // enumerated. The == comparison is ordinal and case-sensitive, so with status
            // "Invited" a row whose status is "invited" is excluded.
            return serverData.User.FriendRequest.ReadAll().Where(x => x.status == status);
        }
        #endregion

        #region SendFriendRequest
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void SendFriendRequest(string friendName, Action<bool> successCallback, Action<string> failCallBack)
        {
            RPCModule rpc = GameSystem.FindModule<RPCModule>();
            // The success callback always receives true and the result payload is dropped. On
            // failure only the result's msg string is passed on.
            rpc.Friend.InviteFriendAsync(friendName, (result) =>
            {
                successCallback(true);
            }, (result) =>
            {
                failCallBack(result.msg);
            });
        }
        #endregion

        #region AcceptFriendRequest
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void AcceptFriendRequest(string friendName, Action<bool> successCallback, Action<string> failCallback)
        {
            RPCModule rpc = GameSystem.FindModule<RPCModule>();
            // Uses the same callback shape as SendFriendRequest: true on success, the error
            // message on failure.
            rpc.Friend.AcceptFriendAsync(friendName, (result) =>
            {
                successCallback(true);
            }, (result) =>
            {
                failCallback(result.msg);
            });
        }
        #endregion

        #region CancelFriendRequest
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void CancelFriendRequest(string friendName, Action<bool> sucessCallback, Action<string> failCallback)
        {
            // The RPC lookup and the call share one line. The callbacks follow the same
            // true-or-message pattern as the other wrappers.
            RPCModule rpc = GameSystem.FindModule<RPCModule>(); rpc.Friend.CancelInviteFriendAsync(friendName, (result) =>
            {
                sucessCallback(true);
            }, (result) =>
            {
                failCallback(result.msg);
            });
        }
        #endregion

        #region RejectFriendRequest
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void RejectFriendRequest(string friendName, Action<bool> successCallback, Action<string> failCallback)
        {
            // Friend name is passed as given, and the outcome is reported through the same
            // true-or-message callbacks.
            RPCModule rpc = GameSystem.FindModule<RPCModule>(); rpc.Friend.RejectFriendAsync(friendName, (result) =>
           {
               successCallback(true);
           }, (result) =>
           {
               failCallback(result.msg);
           });
        }
        #endregion

        #region DeleteFriend
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void DeleteFriend(string friendName, Action<bool> successCallback, Action<string> failCallback)
        {
            RPCModule rpc = GameSystem.FindModule<RPCModule>();
            // The success path ignores the result contents, and the failure path forwards only
            // msg.
            rpc.Friend.DeleteFriendAsync(friendName, (result) =>
                {
                    successCallback(true);
                }, (result) =>
                {
                    failCallback(result.msg);
                });
        }
        #endregion

        #region FriendSync
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void FriendSync(Action<Dictionary<long, UserCacheItem>> success, Action<string> fail)
        {
            RPCModule rpc = GameSystem.FindModule<RPCModule>();
            // Hands the caller the userCaches dictionary from the sync result, keyed by long. The
            // failure path forwards err.msg.
            rpc.Friend.SyncFriendAsync((result) =>
            {
                success(result.userCaches);
            }, (err) =>
            {
                fail(err.msg);
            });
        }
        #endregion

        #region GetOnlineFriendListAsync
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void GetOnlineFriendListAsync(Action<List<OnlineFriend>> success, Action<string> fail)
        {
            RPCModule rpc = GameSystem.FindModule<RPCModule>();
            // On success the caller receives the result's statusList, and on failure only the
            // error message.
            rpc.Friend.GetOnlineFriendListAsync((result) =>
            {
                success(result.statusList);
            }, (err) =>
            {
                fail(err.msg);
            });
        }
        #endregion

        #region UserSystemHndlers

        #region OnNewFriendInvitation
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [Handler]
        void OnNewFriendInvitation(FriendInvitedMessage message)
        {
            RPCModule rpc = GameSystem.FindModule<RPCModule>();
            // The message content is not read, so every invitation triggers a full sync. The
            // refresh is dispatched only after the sync succeeds. If the sync fails, the error is
            // logged and the list is not refreshed.
            rpc.Friend.SyncFriendAsync((result)=>
            {
                new UI.Friend.FriendUIModule.RefreshList().Dispatch(null);
            },(err)=>{ Trace.Error("SyncFriendAsync is Failed:" + err.msg); });
        }
        #endregion

        #region OnNewFriendAccepted
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [Handler]
        void OnNewFriendAccepted(FriendAcceptedMessage message)
        {
            RPCModule rpc = GameSystem.FindModule<RPCModule>();
            // Mirrors the invitation handler, so an acceptance also refreshes the list only after
            // a successful sync.
            rpc.Friend.SyncFriendAsync((result) =>
            {
                new UI.Friend.FriendUIModule.RefreshList().Dispatch(null);
            }, (err) => { Trace.Error("SyncFriendAsync is Failed:" + err.msg); });
        }
        #endregion

        #region Handler
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [Handler]
        bool Handler(HasFriendRequestQuery query)
        {
            // Enumerates the lazy "Invited" filter, so Any stops at the first matching row. With
            // no matching rows the flag is set to false.
            var x = PullFriendRequestList();
            query.HasFriendRequest = x.Any();
            return true;
        }
        #endregion

        #endregion
    }
}
