/*
 * Turns guild push messages into red-dot indicator updates and keeps a countdown that signals when
 * a guild card request becomes available again. The countdown chore is created when the module is
 * registered and cancelled when it is unregistered. Alarm messages store a target time that the
 * chore polls once a second. Chat, join-request and donation messages are checked against saved or
 * server data before anything is dispatched or patched.
 */
using ZenviRen.Data;
using static ZenviRen.UI.Guild.GuildMessage;
using Melvezo;
using MVTCG.Network;
using SilvervineServerEngine;
using System;
using System.Collections;

namespace ZenviRen
{
	/// <summary>
	/// 길드 관련해서 서버 데이터를 처리하는 모듈
	/// </summary>
	public class GuildHandlerModule : Module
	{
		/// <summary>
		/// Set from EnteredGuildScene messages.
		/// </summary>
		bool isInGuildScene;
		/// <summary>
		/// Created once in OnRegistered and cancelled in OnUnregistering, so it only exists while
		/// the module is registered.
		/// </summary>
		Chore timerChore;
		/// <summary>
		/// Read again on each tick of TimerChore, so storing a new value changes what the running
		/// countdown waits for.
		/// </summary>
		Timestamp targetTime;


		public GuildHandlerModule() : base() { }


		public override void OnRegistered()
		{
			base.OnRegistered();

			timerChore = Chore.Create(TimerChore);
		}


		public override void OnUnregistering()
		{
			base.OnUnregistering();

			timerChore.Cancel();
		}


		[Handler]
		void OnHandler(GuildChatMessage msg)
		{
			// 마지막으로 가지고 있던 메시지의 chatIndex와 방금 받은 메시지의 chatIndex를 비교하여 요청 대기 데이터 변경 UI 호출
			var serverData = GameSystem.FindModule<ServerDataModule>();
			// When the user is not in a guild, the chat indicator message is dispatched without
			// IsIndicate being set.
			var isInGuild = serverData.User.Account.TryRead().isInGuild;
			if (serverData == null || isInGuild == false)
			{
				new ReddotMessage.UpdateIndicatorMessage { Type = IndicatorData.GuildChat }.Dispatch();
				return;
			}

			var playerPrefsModule = GameSystem.FindModule<PlayerPrefsModule>();
			var lastIndex = playerPrefsModule.GetInt("guild_last_chat_id");

			// Only a newer index lights the indicator: with 10 stored, index 11 dispatches it,
			// while 10 or lower does nothing.
			if (msg.ChatIndex > lastIndex)
			{
				var message = new ReddotMessage.UpdateIndicatorMessage
				{
					Type = IndicatorData.GuildChat,
					IsIndicate = true
				};
				message.Dispatch();
			}
		}


		// 서버에서 보낸 적립 시간을 받아 적립 시간이 되면 알림을 보냄.
		[Handler]
		void OnHandler(ReserveGuidCardRequestAlram msg)
		{
			// The chore is reset before the new target is stored and run again, so the countdown
			// starts over against the latest alarm.
			timerChore.Reset();
			targetTime = msg.CardRequestableTime;
			timerChore.Execute();
		}


		IEnumerator TimerChore()
		{
			// If the target is already reached, the loop is skipped and the red-dot call is sent
			// at once; a target three seconds ahead gives about three one-second waits first.
			var targetTimeSpan = targetTime - Timestamp.FromDateTime(DateTime.UtcNow, Timezone.UTC);
			while (targetTimeSpan.Ticks > 0) 
			{
				yield return WaitFor.Seconds(1f);

				targetTimeSpan = targetTime - Timestamp.FromDateTime(DateTime.UtcNow, Timezone.UTC);
			}

			new ReddotMessage.UpdateGuildCardRequestReddotCall().Dispatch();
		}



		[Handler]
		private void OnHandler(GuildJoinRequestedMessage msg)
		{
			var message = new ReddotMessage.UpdateIndicatorMessage();
			message.Type = IndicatorData.GuildJoinRequest;
			// A count of 0 turns the indicator off, and any positive count turns it on.
			message.IsIndicate = msg.JoinRequestCount > 0;
			message.Dispatch();

			new ZenviRen.UI.Guild.GuildMessage.UpdateJoinRequestReddotUI().Dispatch();
		}

		[Handler]
		private void OnHandler(EnteredGuildScene msg)
		{
			this.isInGuildScene = msg.Entered;
		}

		[Handler]
		private void OnHandler(GuildCardDonatedMessage msg)
		{
			var serverData = GameSystem.FindModule<ServerDataModule>();
			// A donation message parsed without a payload has a null Patch, so nothing is applied.
			if (serverData != null && msg.Patch != null)
			{
				serverData.PatchDocument(msg.Patch);
			}
		}
	}
}
