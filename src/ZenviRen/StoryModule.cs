/*
 * Wraps the story-mode server calls for starting, finishing and cancelling stages, instant-ticket
 * use, trial reset and tutorial clearing. Each call converts the duel type and difficulty to a
 * stage-type string, looks up RPCModule and turns the server reply into plain success or fail
 * callbacks, logging the error message on failure. Start, Finish and Cancel skip the server and
 * report success at once while the tutorial flag is set. A small per-stage store passes sub-quest
 * flags from PushSubQuest to PopSubQuest.
 */
using System;
using System.Collections.Generic;
using Melvezo;
using MVTCG.Network;
using ZenviRen.Data;
using EvtaRel.Duel;
using ZenviRen.Protocol;
using ZenviRen.DuelScene;

namespace ZenviRen
{
	internal class StoryModule : Module
	{
		[Injection]
		private ServerDataModule serverData;

		/// <summary>
		/// Sub-quest flags keyed by stage id; any pop empties the whole dictionary, so entries for
		/// other stages are dropped too.
		/// </summary>
		private Dictionary<int, List<bool>> lastSubQuest = new Dictionary<int, List<bool>>();

		/// <summary>
		/// ストーリー開始
		/// </summary>
		public void Start(
		  DuelParameter.DuelType type,
		  StageDifficulty difficulty,
		  int stageId,
		  int deckIndex,
		  System.Action success,
		  System.Action fail)
		{
			// In the tutorial no server call is made: success runs synchronously and fail never
			// runs.
			if (JoinBattleLineModule.IsTutorial)
			{
				success();
				return;
			}
			string stageType = StoryModeConverter.ConvertStageTypeToString(type, difficulty);
			RPCModule module = GameSystem.FindModule<RPCModule>();
			// The reply payload is ignored; only the outcome is passed on.
			module.Story.StartAsync(stageType, stageId.ToString(), deckIndex, delegate(ZenviRen.Protocol.Story_Start.Ret result)
			{
				success();
			}, delegate(LogicError result)
			{
				fail();
				Trace.Error("Story.StartAsync is Failed:" + result.msg);
			});
		}

		/// <summary>
		/// ストーリー完了
		/// </summary>
		public void Finish(
		  DuelParameter.DuelType type,
		  StageDifficulty difficulty,
		  int stageId,
		  DuelFinishRecord duelFinishRecord,
		  List<bool> star,
		  System.Action success,
		  System.Action fail)
		{
			if (JoinBattleLineModule.IsTutorial)
			{
				success();
				return;
			}
			string stageType = StoryModeConverter.ConvertStageTypeToString(type, difficulty);
			RPCModule module = GameSystem.FindModule<RPCModule>();
			module.Story.FinishAsync(stageType, stageId.ToString(), duelFinishRecord, star, delegate(ZenviRen.Protocol.Story_Finish.Ret result)
			{
				success();
			}, delegate(LogicError result)
			{
				fail();
				Trace.Error("Story.FinishAsync is Failed:" + result.msg);
			});
		}

		/// <summary>
		/// ストーリーキャンセル
		/// </summary>
		public void Cancel(
		  DuelParameter.DuelType type,
		  StageDifficulty difficulty,
		  DuelFinishRecord duelFinishRecord,
		  System.Action success,
		  System.Action fail)
		{
			if (JoinBattleLineModule.IsTutorial)
			{
				success();
				return;
			}
			string stageType = StoryModeConverter.ConvertStageTypeToString(type, difficulty);
			RPCModule module = GameSystem.FindModule<RPCModule>();
			module.Story.CancelAsync(stageType, duelFinishRecord, delegate(ZenviRen.Protocol.Story_Cancel.Ret result)
			{
				success();
			}, delegate(LogicError result)
			{
				fail();
				Trace.Error("Story.CancelAsync is Failed:" + result.msg);
			});
		}

		/// <summary>
		/// Unlike Start, there is no tutorial shortcut and no fail callback, so on error only a log
		/// line is written and success never runs.
		/// </summary>
		public void UseInstantTicket(
		  DuelParameter.DuelType type,
		  StageDifficulty difficulty,
		  int stageId,
		  int count,
		  System.Action success)
		{
			string stageType = StoryModeConverter.ConvertStageTypeToString(type, difficulty);
			RPCModule module = GameSystem.FindModule<RPCModule>();
			module.Story.UseInstantTicketAsync(stageType, stageId.ToString(), count, delegate(ZenviRen.Protocol.Story_UseInstantTicket.Ret result)
			{
				success();
			}, delegate(LogicError result)
			{
				Trace.Error("Story.UseInstantTicketAsync is Failed:" + result.msg);
			});
		}

		/// <summary>
		/// Clears the tutorial stage on the server by a real Start then Finish for stage 100001 of
		/// the normal campaign, with Finish issued inside Start's success so the order holds.
		/// </summary>
		public void TutorialClear(System.Action success)
		{
			string type = StoryModeConverter.ConvertStageTypeToString(DuelParameter.DuelType.CampaignStage, StageDifficulty.Normal);
			RPCModule rpc = GameSystem.FindModule<RPCModule>();
			DuelFinishRecord finishRecord = DuelEx.CreateFinishRecord(null);
			// The record is built from no duel and forced to a win; the three star flags below are
			// all false.
			finishRecord.Win = true;
			rpc.Story.StartAsync(type, 100001.ToString(), 0, delegate(ZenviRen.Protocol.Story_Start.Ret result1)
			{
				List<bool> star = new List<bool>();
				star.Add(false);
				star.Add(false);
				star.Add(false);
				rpc.Story.FinishAsync(type, 100001.ToString(), finishRecord, star, delegate(ZenviRen.Protocol.Story_Finish.Ret result2)
				{
					success();
				}, delegate(LogicError result2)
				{
					Trace.Error("Story.TutorialClear is Failed:" + result2.msg);
				});
			}, delegate(LogicError result1)
			{
				Trace.Error("Story.TutorialClear is Failed:" + result1.msg);
			});
		}

		/// <summary>
		/// 作戦の状態を取得
		/// </summary>
		public TrialRow GetOperationInfo()
		{
			return serverData.User.Trial.TryRead();
		}

		public void ResetOperation(
		  System.Action success = null,
		  System.Action fail = null)
		{
			// Null callbacks become no-op delegates so the RPC handlers can call them
			// unconditionally.
			if (success == null)
			{
				success = delegate { };
			}
			if (fail == null)
			{
				fail = delegate { };
			}
			RPCModule module = GameSystem.FindModule<RPCModule>();
			module.Story.ResetTrialAsync(delegate(ZenviRen.Protocol.Story_ResetTrial.Ret result)
			{
				success();
			}, delegate(LogicError result)
			{
				fail();
				Trace.Error("Story.ResetTrialAsync is Failed:" + result.msg);
			});
		}

		public void PushSubQuest(int stageID, List<bool> subquest)
		{
			// Dictionary.Add throws if the stage id is already present, so a second push for a
			// stage needs a pop in between.
			lastSubQuest.Add(stageID, subquest);
		}

		public List<bool> PopSubQuest(int stageID)
		{
			List<bool> subquest;
			// A missing stage id leaves subquest null, which is returned as is.
			lastSubQuest.TryGetValue(stageID, out subquest);
			lastSubQuest.Clear();
			return subquest;
		}
	}
}
