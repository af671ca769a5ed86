/*
 * Routes friend-screen messages to the friend, duel and dialog modules and turns their results
 * into further messages. List requests store the chosen tab in recentlyType and sync it. Every
 * successful friend mutation ends by dispatching RefreshList, which syncs that same stored tab
 * again. Failures are only logged, except a failed friend request, which also raises an error
 * popup.
 */
namespace ZenviRen.UI.Friend
{
	public partial class FriendUIModule
	{
		[global::Melvezo.Handler]
		void Handler(RequestFriendList msg)
		{
			// Stored before syncing because SendFriendList and the refresh path read the field
			// rather than the message.
			recentlyType = msg.FriendListType;
			FriendSync(recentlyType);
		}

		[global::Melvezo.Handler]
		void Handler(RefreshList msg)
		{
			// Re-syncs whichever tab was last requested; before any RequestFriendList the field
			// still holds its enum default.
			FriendSync(recentlyType);
		}

		[global::Melvezo.Handler]
		void Handler(RequestSearchFriend msg)
		{
			var sendMsg = new FindedFriendList();
			sendMsg.UserCacheList = new global::System.Collections.Generic.List<global::ZenviRen.Protocol.UserCacheItem>();
			sendMsg.Dispatch();
		}

		[global::Melvezo.Handler]
		void Handler(SendFriendRequest msg)
		{
			friendModule.SendFriendRequest(msg.FriendName,
				(success) =>
				{
					// On success the confirmation dialog is dispatched first, then
					// SendFriendRequestComplete, then a refresh of the current tab.
					new global::ZenviRen.UI.Modal.ModalModule.OpenDialogueMessage
						{
							Description = global::ZenviRen.Data.DB.LocalizationDataRepository.TranslateText("Text/Friend/Popup/FriendRequest"),
							ConfirmText = global::ZenviRen.Data.DB.LocalizationDataRepository.TranslateText("Text/Button/Confirm")
						}.Dispatch();
					new SendFriendRequestComplete().Dispatch();
					new RefreshList().Dispatch();
				},
				(failReason) =>
				{
					new global::ZenviRen.UI.Modal.ModalModule.ShowErrorPopupMessage
						{
							LocalizePath = "Text/Friend/Popup/Error/",
							FailReason = failReason
						}.Dispatch();
					global::UnityEngine.Debug.Log("친구 신청 실패, reason : " + failReason);
				});
		}

		[global::Melvezo.Handler]
		void Handler(CancelFriendRequest msg)
		{
			// Cancel, accept and reject share one pattern: log on either outcome and refresh only
			// on success.
			friendModule.CancelFriendRequest(msg.FriendName,
				(success) =>
				{
					global::UnityEngine.Debug.Log("친구 신청 취소 성공");
					new RefreshList().Dispatch();
				},
				(failReason) =>
				{
					global::UnityEngine.Debug.Log("친구 신청 취소 실패, reason : " + failReason);
				});
		}

		[global::Melvezo.Handler]
		void Handler(AcceptFriendRequest msg)
		{
			friendModule.AcceptFriendRequest(msg.FriendName,
				(isSuccess) =>
				{
					global::UnityEngine.Debug.Log("친구 수락 성공");
					new RefreshList().Dispatch();
				},
				(failReason) =>
				{
					global::UnityEngine.Debug.Log("친구 수락 실패, reason : " + failReason);
				});
		}

		[global::Melvezo.Handler]
		void Handler(RejectFriendRequest msg)
		{
			friendModule.RejectFriendRequest(msg.FriendName,
				(isSuccess) =>
				{
					global::UnityEngine.Debug.Log("수락 거절 성공");
					new RefreshList().Dispatch();
				},
				(failReason) =>
				{
					global::UnityEngine.Debug.Log("수락 거절 실패, reason : " + failReason);
				});
		}

		[global::Melvezo.Handler]
		void Handler(DeleteFriendRequest msg)
		{
			// Nothing is deleted here: DeleteFriend runs only from OnConfirmAction, so cancelling
			// the dialog leaves the friend list untouched.
			new global::ZenviRen.UI.Modal.ModalModule.OpenDialogueMessage
				{
					Description = global::ZenviRen.Data.DB.LocalizationDataRepository.TranslateText("Text/Friend/Popup/Question/Delete"),
					ConfirmText = global::ZenviRen.Data.DB.LocalizationDataRepository.TranslateText("Text/Button/Confirm"),
					CancelText = global::ZenviRen.Data.DB.LocalizationDataRepository.TranslateText("Text/Button/Cancel"),
					OnConfirmAction = () =>
					{
						friendModule.DeleteFriend(msg.FriendName,
							(isSuccess) =>
							{
								global::UnityEngine.Debug.Log("친구 삭제 성공");
								new RefreshList().Dispatch();
							},
							(failReason) =>
							{
								global::UnityEngine.Debug.Log("친구 삭제 실패, reason : " + failReason);
							});
					}
				}.Dispatch();
		}

		[global::Melvezo.Handler]
		void Handler(FriendDuelRequest msg)
		{
			// The duel popup opens only after the request succeeds, with the same UserID; a
			// failure only logs.
			duelRequestModule.SendDuelRequest(msg.UserID,
				(isSuccess) =>
				{
					new global::ZenviRen.UI.Modal.ModalModule.OpenDuelRequestPopup()
						{ UserID = msg.UserID }.Dispatch();
				},
				(failReason) => { global::UnityEngine.Debug.Log("듀얼 신청 실패 Reason : " + failReason); });
		}

		[global::Melvezo.Handler]
		void Handler(AiDuelRequest msg)
		{
			// Same path as calling StartAIPractice directly, including the deck popup and the
			// placement message.
			StartAIPractice();
		}
	}
}
