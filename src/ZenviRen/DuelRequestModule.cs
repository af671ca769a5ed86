/*
 * Wraps the friend-duel invite, reject and accept RPC calls behind success and fail callbacks, and
 * handles the incoming invited, accepted and rejected messages. An incoming invite is declined
 * automatically while the state module reports the Duel state. Otherwise a dialogue offers accept
 * or decline, and each button routes back into the same RPC wrappers. An accepted message starts a
 * friend PVP duel from the room info and the serialized duel. A rejected message dispatches the
 * popup's RejectDuel message. The RPC module is looked up again on every call.
 */
using Melvezo;
using MVTCG.Network;
using ZenviRen.DuelScene;
using ZenviRen.UI.Modal;
using UnityEngine;
using static ZenviRen.Data.DB;

namespace ZenviRen
{
    class DuelRequestModule : Module
    {
        /// <summary>
        /// 친선 듀얼 요청
        /// </summary>
        /// <param name="targetUserId">요청할 친구</param>
        public void SendDuelRequest(long targetUserId, System.Action<bool> successCallback, System.Action<string> failCallback)
        {
            var rpcModule = Melvezo.GameSystem.FindModule<RPCModule>();
            rpcModule.FriendPVP.InviteDuelAsync(
                Protocol.DuelType.Friend, 
                targetUserId, string.Empty,
                (result) => // 성공
                {
                    // The success callback always receives true and ignores the contents of the
                    // result.
                    successCallback(true);
                },
                (result) => // 실패
                {
                    var showErrorMsg = new ModalModule.ShowErrorPopupMessage();
                    // All error popups from a failed invite share this localization prefix.
                    showErrorMsg.LocalizePath = "Text/DuelRequest/Popup/Error/";

                    // Only these two server codes set FailReason. Any other message leaves
                    // FailReason unset, but the popup is still dispatched and the raw message
                    // still reaches the caller.
                    switch (result.msg)
                    {
                        // 초대할 수 있는 코인 없음.
                        case "NO_COIN_TO_INVITE": showErrorMsg.FailReason = "NO_COIN_TO_INVITE"; break;
                        // 초대한 유저는 이미 초대중입니다.
                        case "INVITER_INVITING_OTHER_USER": showErrorMsg.FailReason = "INVITER_INVITING_OTHER_USER"; break;
                    }
                    showErrorMsg.Dispatch(null);

                    // The caller is told about the failure after the error popup has been
                    // dispatched.
                    failCallback(result.msg);
                });
        }

        /// <summary>
        /// 듀얼 요청을 거절
        /// </summary>
        /// <param name="inviterUserId">요청보낸 유저</param>
        public void RejectDuelRequest(long inviterUserId, System.Action<bool> successCallback, System.Action<string> failCallback)
        {
            var rpcModule = Melvezo.GameSystem.FindModule<RPCModule>();
            rpcModule.FriendPVP.RejectDuelAsync(
                inviterUserId,
                (result) => // 성공
                {
                    successCallback(true);
                },
                (result) => // 실패
                {
                    // Unlike a failed invite, a failed rejection shows no popup and only passes
                    // the server message to the caller.
                    failCallback(result.msg);
                });
        }

        /// <summary>
        /// 듀얼 요청을 수락
        /// </summary>
        /// <param name="inviterUserId">요청보낸 유저</param>
        public void AcceptDuelRequest(long inviterUserId, System.Action<bool> successCallback, System.Action<string> failCallback)
        {
            var rpcModule = Melvezo.GameSystem.FindModule<RPCModule>();
            rpcModule.FriendPVP.AcceptDuelAsync(
                inviterUserId,
                (result) => // 성공
                {
                    successCallback(true);
                },
                (result) => // 실패
                {
                    failCallback(result.msg);
                });
        }

        // 새로운 듀얼 초대 수신
        [Melvezo.Handler]
        private void OnNewDuelInvited(FriendPVPInvitedMessage message)
        {
            // 듀얼 씬에 있으면 요청 자동으로 거절
            var stateModule = Melvezo.GameSystem.FindModule<MVStateModule>();
            // This check runs before any dialogue is built, so a player in the middle of a duel
            // never sees the invite. The result of the automatic rejection is only logged.
            if (stateModule.CurrentState == MVStateModule.State.Duel)
            {
                RejectDuelRequest(
                    message.Id,
                    (isSuccess) =>
                    {
                        Debug.Log("듀얼 거절 성공");
                    },
                    (failReason) =>
                    {
                        Debug.Log("듀얼 거절 실패 : " + failReason);
                    });
                return;
            }

            // 팝업 창 오픈
            var description = string.Format(LocalizationDataRepository.TranslateText("Text/Popup/DuelRequest"), message.Name);
            var modal = new ModalModule.OpenDialogueMessage();
            modal.Description = description;
            modal.ConfirmText = LocalizationDataRepository.TranslateText("Text/Button/Accept");
            modal.CancelText = LocalizationDataRepository.TranslateText("Text/Button/Decline");
            // Both dialogue actions reuse the message.Id captured from this invite, and their
            // results are only logged.
            modal.OnConfirmAction = () =>
            {
                AcceptDuelRequest(
                    message.Id,
                    (isSuccess) =>
                    {
                        Debug.Log("듀얼 수락 성공");
                    },
                    (failReason) =>
                    {
                        Debug.Log("듀얼 수락 실패 : " + failReason);
                    });
            };
            modal.OnCancelAction = () =>
            {
                RejectDuelRequest(
                    message.Id,
                    (isSuccess) =>
                    {
                        Debug.Log("듀얼 거절 성공");
                    },
                    (failReason) =>
                    {
                        Debug.Log("듀얼 거절 실패 : " + failReason);
                    });
            };
            modal.Dispatch(null);
        }

        // 듀얼 초대 수락
        [Melvezo.Handler]
        private void OnDuelNewAcceptedDuel(FriendPVPAcceptedMessage message)
        {
            // The room info and the serialized duel from the accepted message go straight into the
            // duel factory with the FriendPVP duel type.
            var roomInfo = message.RoomInfo;

            // 듀얼 씬으로 이동
            DuelFactory.CreatePvpDuel(EvtaRel.Duel.DuelParameter.DuelType.FriendPVP, roomInfo, message.SerializedDuel);
        }

        // 듀얼 초대 거절
        [Melvezo.Handler]
        private void OnDuelNewRejectedDuel(FriendPVPRejectedMessage message)
        {
            // 팝 업 창 오픈
            new DuelRequestPopup.RejectDuel().Dispatch(null);
        }
    }
}
