/*
 * Sets up the client's server connection and mirrors the user's server data. SetServerEndpoint
 * must run before an RPCModule is built, because the constructor builds the connection from that
 * static endpoint. Update calls PerformIO. Connection errors are logged and sent on as
 * ConnectionErrorOccur, and inbox messages go to Inbox.Dispatch. ServerDataModule holds the user
 * document and installs per-table change handlers that mark changed row keys in a
 * ChangedTableCollector. Each patch or resync applies its data, sends one DataChanged message,
 * then sends one TableUpdated message for each marked filter and clears the collector.
 */
using System.Collections.Generic;
using System.Linq;
using ZenviRen.Connect;
using ZenviRen.Protocol;
using EvtaRel;
using Melvezo;
using Silvervine;
using Silvervine.Collection;
using SilvervineServerEngine;
using SilvervineServerEngine.Client;
using UnityEngine;

namespace MVTCG.Network
{
	internal class RPCModule : RPC, IModule
	{
		/// <summary>
		/// Shared by all instances. CreateConnection overwrites it with a rewritten form, so
		/// GetServerEndPoint returns the rewritten value once a connection exists.
		/// </summary>
		private static string endpoint;

		/// <summary>
		/// The connection is built in a static method because base constructor arguments are
		/// evaluated before any instance exists.
		/// </summary>
		public RPCModule() : base(CreateConnection())
		{
		}

		public static void SetServerEndpoint(string endpoint)
		{
			RPCModule.endpoint = endpoint;
		}

		public string GetServerEndPoint()
		{
			return endpoint;
		}

		public SilvervineServerEngine.Connection.State State => Connection.State;

		public bool IsValid()
		{
			return Connection.IsValid;
		}

		private static SilvervineConnection CreateConnection()
		{
			var connectionArgument = default(ConnectionArgument);
			var enableNetworkLog = GameSystem.IsConfigOn("EnableNetworkLog");
			// An empty endpoint is only logged; construction carries on.
			if (endpoint.IsNullOrEmpty()) {
				Debug.LogError("Server Endpoint is Null");
			}

			// Space-separated endpoints become one per line, so "hostA hostB" turns into "hostA"
			// and "hostB" on separate lines. The result is stored back, and a second call leaves
			// it unchanged because it no longer has spaces.
			endpoint = string.Join("\n", endpoint.Split(' '));
			connectionArgument = new ConnectionArgument() {
				ServerEndpoint = endpoint,
				GameName = "ProjectMV",
				ConnectTimeoutMS = new int[] { 2000, 3000, 5000 },
				LoginParameters = new Dictionary<string, string>()
			};
			if (enableNetworkLog) {
				Debug.Log("ServerEndpoint : " + connectionArgument.ServerEndpoint);
			}

			// The callbacks are static because they are bound before the module instance exists.
			return new SilvervineConnection(connectionArgument, enableNetworkLog, OnErrorNotified, OnInboxMessageReceived);
		}

		public void TrySessonRepair()
		{
			Connection.TrySessonRepair();
		}

		/// <summary>
		/// Update is the only module hook that does work; the other hooks are empty.
		/// </summary>
		public void Update()
		{
			PerformIO();
		}

		public void FixedUpdate()
		{
		}

		public void LastUpdate()
		{
		}

		public void OnRegistered()
		{
		}

		public void OnUnregistering()
		{
		}

		private static void OnErrorNotified(ConnectionError error, int code)
		{
			var codeMessage = "()";
			// Only handshake, session-repair and kick errors cast the code to an enum for the log.
			// Any other error logs "()" after its name.
			switch (error) {
			case ConnectionError.HandshakeFailed:
			case ConnectionError.SessionRepairFailed:
				var handshakeResultCode = (HandshakeResultCode)code;
				codeMessage = "(" + handshakeResultCode + ")";
				break;
			case ConnectionError.KickedByServer:
				var kickReason = (KickReason)code;
				codeMessage = "(" + kickReason + ")";
				break;
			}

			Debug.LogError($"Server error message: {error}{codeMessage}");

			// A new message is made for each error, and the raw code is passed on unchanged.
			var connectionErrorOccurMessage = new ConnectionErrorOccur();
			connectionErrorOccurMessage.ErrorCode = error;
			connectionErrorOccurMessage.Code = code;
			connectionErrorOccurMessage.Dispatch();
		}

		private static void OnInboxMessageReceived(InboxMsg msg)
		{
			Inbox.Dispatch(msg);
		}
	}

	public class ConnectionErrorOccur : MessageBase
	{
		/// <summary>
		/// How Code is read depends on ErrorCode: a HandshakeResultCode, a KickReason, or a raw
		/// int.
		/// </summary>
		public ConnectionError ErrorCode;
		public int Code;
	}

	internal class ServerDataModule : Module, IDatabaseReplicationClientCallback
	{
		/// <summary>
		/// One instance is reused for every dispatch, so its fields are overwritten each time.
		/// </summary>
		private readonly DataChanged changedMsg = new DataChanged();
		private readonly ChangedTableCollector collector = new ChangedTableCollector();

		public UserDocument User { get; private set; }

		/// <summary>
		/// Runs InitStatic once before first use; Reset runs it again.
		/// </summary>
		static ServerDataModule() { InitStatic(); }

		/// <summary>
		/// With no user loaded, these return 0 or an empty string.
		/// </summary>
		public long UserId => User?.Account.TryRead().userId ?? 0;

		public string UserName => User == null ? string.Empty : User.Account.TryRead().userName;

		public string ProfileImage => User == null ? string.Empty : User.Account.TryRead().profileImage;

		public void Initialize(long docId, List<DocumentTableResync> resyncList)
		{
			User = new UserDocument(docId, this);
			// Handlers are set before the initial resync is applied, so any change callbacks
			// raised during it mark the collector.
			InitChangedTableHandler(User);
			ResyncDocumentTable(resyncList);
		}

		public void InitChangedTableHandler(UserDocument user)
		{
			user.Account.SetChangeHandler(MakeTableChangeHandler<AccountRow>("update_account"));
			user.LevelAndExp.SetChangeHandler(MakeTableChangeHandler<LevelAndExpRow>("update_levelAndExp"));
			user.Money.SetChangeHandler(MakeTableChangeHandler<MoneyRow>("update_money"));
			user.Card.SetChangeHandler(MakeTableChangeHandler<CardRow>("update_card"));
			user.Leader.SetChangeHandler(MakeTableChangeHandler<LeaderRow>("update_leader"));
			user.Quest.SetChangeHandler(MakeTableChangeHandler<QuestRow>("update_quest"));
			user.Story.SetChangeHandler(MakeTableChangeHandler<StoryRow>("update_story"));
			// Only this table keeps its previous row data in marks; every other table stores null.
			user.ProgressRewardRow.SetChangeHandler(MakeTableChangeHandler<ProgressRewardRow>("update_progressReward", true));
			user.DailyMission.SetChangeHandler(MakeTableChangeHandler<DailyMissionRow>("update_dailyMission"));
			user.EventStageRecord.SetChangeHandler(MakeTableChangeHandler<EventStageRecordRow>("update_eventStageRecord"));
			user.Mail.SetChangeHandler(MakeTableChangeHandler<MailRow>("update_mail"));
		}

		public void PatchDocument(DocumentPatch docPatch)
		{
			// A null patch is ignored. User is not checked here, so Initialize must have run
			// first.
			if (docPatch != null) {
				User.ApplyPatch(docPatch);
				DispatchChangedMessage();
				collector.DispatchChangeTable();
			}
		}

		public void ResyncDocumentTable(List<DocumentTableResync> resyncList)
		{
			// Does nothing without a loaded user or a list.
			if (User != null && resyncList != null) {
				User.ApplyResync(resyncList);
				DispatchChangedMessage();
				collector.DispatchChangeTable();
			}
		}

		public void ResyncDocumentTable(DocumentTableResync resync)
		{
			if (resync != null) {
				// Wraps a single resync in a list so it takes the same path as a batch.
				var resyncList = new List<DocumentTableResync>();
				resyncList.Add(resync);
				ResyncDocumentTable(resyncList);
			}
		}

		public void Reset()
		{
			// After this, UserId reads 0 until Initialize runs again.
			User = null;
			InitStatic();
		}

		public void AssertFail(string message)
		{
		}

		private OnTableChange<T> MakeTableChangeHandler<T>(string messageFilter, bool includeBeforeData = false) where T : IRow
		{
			// The key comes from the old row when there is one and otherwise from the new row. An
			// insert (before null) is marked with null data, and a delete (after null) uses the
			// old row's key.
			return (before, after) => {
				if (before == null && after == null) {
					return;
				}

				var key = string.Empty;
				if (before == null) {
					key = after.Key_INTERNAL;
				} else {
					key = before.Key_INTERNAL;
				}

				if (before != null) {
					var beforeData = !includeBeforeData ? null : before.ExportFieldList_INTERNAL();
					collector.AddMark(messageFilter, key, beforeData);
				} else {
					collector.AddMark(messageFilter, key);
				}
			};
		}

		private static void InitStatic()
		{
			EnumImpl<GuildRank>.Init();
			EnumImpl<SeasonPhase>.Init();
			EnumImpl<QuestType>.Init();
			EnumImpl<MoneyType>.Init();
			EnumImpl<AttendanceRewardType>.Init();
		}

		private void DispatchChangedMessage()
		{
			changedMsg.UserId = UserId;
			changedMsg.UserName = UserName;
			changedMsg.User = User;
			changedMsg.Dispatch();
		}

		public class DataChanged : MessageBase
		{
			public UserDocument User;
			public long UserId;
			public string UserName;
		}

		public class TableUpdated : MessageBase
		{
			public Dictionary<string, object[]> Changes;
		}

		//client table change manager
		public class ChangedTableCollector
		{
			/// <summary>
			/// Maps filter name to a map of row key to old row data. A second change to the same
			/// key keeps only the latest data.
			/// </summary>
			private Dictionary<string, Dictionary<string, object[]>> changedTable = new Dictionary<string, Dictionary<string, object[]>>();
			private TableUpdated tableUpdatedMessage = new TableUpdated();

			public void Reset()
			{
				changedTable.Clear();
			}

			public void AddMark(string filterName, string key, object[] data = null)
			{
				// A filter is registered even when the key is empty, so that table still gets a
				// TableUpdated, with an empty change map.
				if (changedTable.ContainsKey(filterName)) {
					if (!key.IsNullOrEmpty()) {
						changedTable[filterName].AddOrUpdate(key, data);
					}
				} else {
					var changedInfoList = new Dictionary<string, object[]>();
					changedTable.Add(filterName, changedInfoList);
					if (!key.IsNullOrEmpty()) {
						changedInfoList.Add(key, data);
					}
				}
			}

			public void DispatchChangeTable()
			{
				// The message object is reused and sent under each filter name. Filters with no
				// keyed changes get a fresh empty dictionary.
				foreach (var changedInfo in changedTable) {
					var filterName = changedInfo.Key;
					var changes = changedInfo.Value;
					if (changes != null && changes.Any()) {
						tableUpdatedMessage.Changes = changes;
					} else {
						tableUpdatedMessage.Changes = new Dictionary<string, object[]>();
					}
					tableUpdatedMessage.Dispatch(filterName);
				}

				// Clearing afterward means the next patch or resync starts with no marks.
				Reset();
			}
		}
	}
}
