/*
 * Sends remote test operations to the "Testing" service, each offered as a pair of client methods:
 * one that blocks and one that uses callbacks. Each blocking method wraps its parameters in the
 * operation's Arg type and passes it to connection.Send along with the service name and operation
 * name. It then returns the Ret that Send gives back, unchanged. Each Async twin builds the same
 * Arg with the same two strings and passes it to connection.SendAsync with the caller's success
 * callback and LogicError callback, and returns nothing itself. No method here keeps state or
 * checks its inputs; all share the handler's connection, and none needs another to be called
 * first.
 */
using System;
using System.Runtime.CompilerServices;
using System.Collections.Generic;
using Silvervine;

#nullable disable

namespace ZenviRen.Protocol
{
	public partial class SilvervineRPC
	{
		public partial class TestingHandler
		{
			/// <summary>
			/// Wraps the account string in the Arg type and blocks on Send. A null or empty account
			/// is forwarded as is, since nothing here checks it. NoInlining tells the JIT to keep
			/// this method as its own frame rather than folding it into callers; every method in
			/// this class carries the same attribute.
			/// </summary>
			[MethodImpl(MethodImplOptions.NoInlining)]
			public Testing_ForceJoinGuild.Ret ForceJoinGuild(string account)
			{
				// The two strings are the only thing that names the target operation. The compiler
				// does not compare them with the C# method name, so they have to be kept in step
				// by hand, here and in the Async twin below.
				return connection.Send<Testing_ForceJoinGuild.Arg, Testing_ForceJoinGuild.Ret>(
					"Testing", "ForceJoinGuild",
					new Testing_ForceJoinGuild.Arg(account));
			}

			/// <summary>
			/// Builds the same request as ForceJoinGuild, but the result reaches the caller only
			/// through callback or errorCallback. The method itself returns nothing, so any use of
			/// the result belongs inside those delegates.
			/// </summary>
			[MethodImpl(MethodImplOptions.NoInlining)]
			public void ForceJoinGuildAsync(string account, Action<Testing_ForceJoinGuild.Ret> callback, Action<LogicError> errorCallback)
			{
				// Both delegates are forwarded unchanged, with no null check here; what a null
				// callback does is decided by SendAsync.
				connection.SendAsync<Testing_ForceJoinGuild.Arg, Testing_ForceJoinGuild.Ret>(
					"Testing", "ForceJoinGuild",
					new Testing_ForceJoinGuild.Arg(account), callback, errorCallback);
			}

			/// <summary>
			/// The amount is forwarded without a range check, so zero or a negative value reaches
			/// the Arg constructor exactly as given; for example, AddGuildExp(-50) sends -50.
			/// </summary>
			[MethodImpl(MethodImplOptions.NoInlining)]
			public Testing_AddGuildExp.Ret AddGuildExp(int amount)
			{
				return connection.Send<Testing_AddGuildExp.Arg, Testing_AddGuildExp.Ret>(
					"Testing", "AddGuildExp",
					new Testing_AddGuildExp.Arg(amount));
			}

			/// <summary>
			/// Async twin of AddGuildExp. It must keep the same operation name and Arg type so that
			/// both entry points reach the same remote operation.
			/// </summary>
			[MethodImpl(MethodImplOptions.NoInlining)]
			public void AddGuildExpAsync(int amount, Action<Testing_AddGuildExp.Ret> callback, Action<LogicError> errorCallback)
			{
				connection.SendAsync<Testing_AddGuildExp.Arg, Testing_AddGuildExp.Ret>(
					"Testing", "AddGuildExp",
					new Testing_AddGuildExp.Arg(amount), callback, errorCallback);
			}

			/// <summary>
			/// Takes no input but still builds an empty Arg, because Send is generic over an Arg
			/// type and needs an instance of it to send.
			/// </summary>
			[MethodImpl(MethodImplOptions.NoInlining)]
			public Testing_IncreaseRankingPVPWin.Ret IncreaseRankingPVPWin()
			{
				return connection.Send<Testing_IncreaseRankingPVPWin.Arg, Testing_IncreaseRankingPVPWin.Ret>(
					"Testing", "IncreaseRankingPVPWin",
					new Testing_IncreaseRankingPVPWin.Arg());
			}

			/// <summary>
			/// Callback form of IncreaseRankingPVPWin. The empty Arg and the operation name must
			/// match the blocking version above.
			/// </summary>
			[MethodImpl(MethodImplOptions.NoInlining)]
			public void IncreaseRankingPVPWinAsync(Action<Testing_IncreaseRankingPVPWin.Ret> callback, Action<LogicError> errorCallback)
			{
				connection.SendAsync<Testing_IncreaseRankingPVPWin.Arg, Testing_IncreaseRankingPVPWin.Ret>(
					"Testing", "IncreaseRankingPVPWin",
					new Testing_IncreaseRankingPVPWin.Arg(), callback, errorCallback);
			}

			/// <summary>
			/// Same as IncreaseRankingPVPWin apart from the Arg/Ret types and the operation name.
			/// Those three must change together, because pairing one operation's types with
			/// another's name would still compile.
			/// </summary>
			[MethodImpl(MethodImplOptions.NoInlining)]
			public Testing_IncreaseRankingPVPLose.Ret IncreaseRankingPVPLose()
			{
				return connection.Send<Testing_IncreaseRankingPVPLose.Arg, Testing_IncreaseRankingPVPLose.Ret>(
					"Testing", "IncreaseRankingPVPLose",
					new Testing_IncreaseRankingPVPLose.Arg());
			}

			/// <summary>
			/// Async twin of IncreaseRankingPVPLose. Success and failure are reported only through
			/// the two delegates.
			/// </summary>
			[MethodImpl(MethodImplOptions.NoInlining)]
			public void IncreaseRankingPVPLoseAsync(Action<Testing_IncreaseRankingPVPLose.Ret> callback, Action<LogicError> errorCallback)
			{
				connection.SendAsync<Testing_IncreaseRankingPVPLose.Arg, Testing_IncreaseRankingPVPLose.Ret>(
					"Testing", "IncreaseRankingPVPLose",
					new Testing_IncreaseRankingPVPLose.Arg(), callback, errorCallback);
			}

			/// <summary>
			/// Arena counterpart of the PVP counters, with the same shape: an empty Arg is sent,
			/// and Send's Ret is returned unchanged.
			/// </summary>
			[MethodImpl(MethodImplOptions.NoInlining)]
			public Testing_IncreaseRankingArenaWin.Ret IncreaseRankingArenaWin()
			{
				return connection.Send<Testing_IncreaseRankingArenaWin.Arg, Testing_IncreaseRankingArenaWin.Ret>(
					"Testing", "IncreaseRankingArenaWin",
					new Testing_IncreaseRankingArenaWin.Arg());
			}

			/// <summary>
			/// Callback form of IncreaseRankingArenaWin. It forwards the caller's delegates without
			/// wrapping them.
			/// </summary>
			[MethodImpl(MethodImplOptions.NoInlining)]
			public void IncreaseRankingArenaWinAsync(Action<Testing_IncreaseRankingArenaWin.Ret> callback, Action<LogicError> errorCallback)
			{
				connection.SendAsync<Testing_IncreaseRankingArenaWin.Arg, Testing_IncreaseRankingArenaWin.Ret>(
					"Testing", "IncreaseRankingArenaWin",
					new Testing_IncreaseRankingArenaWin.Arg(), callback, errorCallback);
			}

			/// <summary>
			/// Differs from IncreaseRankingArenaWin only in its operation name and types. Keep the
			/// string and the generic arguments matched when editing.
			/// </summary>
			[MethodImpl(MethodImplOptions.NoInlining)]
			public Testing_IncreaseRankingArenaLose.Ret IncreaseRankingArenaLose()
			{
				return connection.Send<Testing_IncreaseRankingArenaLose.Arg, Testing_IncreaseRankingArenaLose.Ret>(
					"Testing", "IncreaseRankingArenaLose",
					new Testing_IncreaseRankingArenaLose.Arg());
			}

			/// <summary>
			/// Async twin of IncreaseRankingArenaLose. It returns nothing, so the outcome is
			/// visible only in callback or errorCallback.
			/// </summary>
			[MethodImpl(MethodImplOptions.NoInlining)]
			public void IncreaseRankingArenaLoseAsync(Action<Testing_IncreaseRankingArenaLose.Ret> callback, Action<LogicError> errorCallback)
			{
				connection.SendAsync<Testing_IncreaseRankingArenaLose.Arg, Testing_IncreaseRankingArenaLose.Ret>(
					"Testing", "IncreaseRankingArenaLose",
					new Testing_IncreaseRankingArenaLose.Arg(), callback, errorCallback);
			}

			/// <summary>
			/// Parameterless, like the ranking counters. The Ret is handed back with no inspection
			/// here, so callers check it themselves.
			/// </summary>
			[MethodImpl(MethodImplOptions.NoInlining)]
			public Testing_ClearRankingPVPRecord.Ret ClearRankingPVPRecord()
			{
				return connection.Send<Testing_ClearRankingPVPRecord.Arg, Testing_ClearRankingPVPRecord.Ret>(
					"Testing", "ClearRankingPVPRecord",
					new Testing_ClearRankingPVPRecord.Arg());
			}

			/// <summary>
			/// Callback form of ClearRankingPVPRecord, built from the same empty Arg.
			/// </summary>
			[MethodImpl(MethodImplOptions.NoInlining)]
			public void ClearRankingPVPRecordAsync(Action<Testing_ClearRankingPVPRecord.Ret> callback, Action<LogicError> errorCallback)
			{
				connection.SendAsync<Testing_ClearRankingPVPRecord.Arg, Testing_ClearRankingPVPRecord.Ret>(
					"Testing", "ClearRankingPVPRecord",
					new Testing_ClearRankingPVPRecord.Arg(), callback, errorCallback);
			}

			/// <summary>
			/// Arguments go to the Arg constructor in declaration order: tier, then tierScore.
			/// Their types differ, so a swapped order fails to compile rather than sending wrong
			/// data.
			/// </summary>
			[MethodImpl(MethodImplOptions.NoInlining)]
			public Testing_SetRankingPVPTier.Ret SetRankingPVPTier(string tier, int tierScore)
			{
				return connection.Send<Testing_SetRankingPVPTier.Arg, Testing_SetRankingPVPTier.Ret>(
					"Testing", "SetRankingPVPTier",
					new Testing_SetRankingPVPTier.Arg(tier, tierScore));
			}

			/// <summary>
			/// Async twin of SetRankingPVPTier. The tier string and tierScore pass through
			/// unchecked, just as in the blocking form.
			/// </summary>
			[MethodImpl(MethodImplOptions.NoInlining)]
			public void SetRankingPVPTierAsync(string tier, int tierScore, Action<Testing_SetRankingPVPTier.Ret> callback, Action<LogicError> errorCallback)
			{
				connection.SendAsync<Testing_SetRankingPVPTier.Arg, Testing_SetRankingPVPTier.Ret>(
					"Testing", "SetRankingPVPTier",
					new Testing_SetRankingPVPTier.Arg(tier, tierScore), callback, errorCallback);
			}

			/// <summary>
			/// Sends an empty Arg under the name IncreaseChallengeWin and returns the resulting Ret
			/// as Send gives it.
			/// </summary>
			[MethodImpl(MethodImplOptions.NoInlining)]
			public Testing_IncreaseChallengeWin.Ret IncreaseChallengeWin()
			{
				return connection.Send<Testing_IncreaseChallengeWin.Arg, Testing_IncreaseChallengeWin.Ret>(
					"Testing", "IncreaseChallengeWin",
					new Testing_IncreaseChallengeWin.Arg());
			}

			/// <summary>
			/// Callback form of IncreaseChallengeWin. Its operation string must stay identical to
			/// the one above.
			/// </summary>
			[MethodImpl(MethodImplOptions.NoInlining)]
			public void IncreaseChallengeWinAsync(Action<Testing_IncreaseChallengeWin.Ret> callback, Action<LogicError> errorCallback)
			{
				connection.SendAsync<Testing_IncreaseChallengeWin.Arg, Testing_IncreaseChallengeWin.Ret>(
					"Testing", "IncreaseChallengeWin",
					new Testing_IncreaseChallengeWin.Arg(), callback, errorCallback);
			}

			/// <summary>
			/// Counterpart of IncreaseChallengeWin. Only the operation name and the Arg/Ret types
			/// differ.
			/// </summary>
			[MethodImpl(MethodImplOptions.NoInlining)]
			public Testing_IncreaseChallengeLose.Ret IncreaseChallengeLose()
			{
				return connection.Send<Testing_IncreaseChallengeLose.Arg, Testing_IncreaseChallengeLose.Ret>(
					"Testing", "IncreaseChallengeLose",
					new Testing_IncreaseChallengeLose.Arg());
			}

			/// <summary>
			/// Async twin of IncreaseChallengeLose, forwarding both delegates unchanged.
			/// </summary>
			[MethodImpl(MethodImplOptions.NoInlining)]
			public void IncreaseChallengeLoseAsync(Action<Testing_IncreaseChallengeLose.Ret> callback, Action<LogicError> errorCallback)
			{
				connection.SendAsync<Testing_IncreaseChallengeLose.Arg, Testing_IncreaseChallengeLose.Ret>(
					"Testing", "IncreaseChallengeLose",
					new Testing_IncreaseChallengeLose.Arg(), callback, errorCallback);
			}

			/// <summary>
			/// The score is forwarded unchecked. For example, SetChallengeScore(0) sends 0, and
			/// SetChallengeScore(int.MaxValue) sends that value unchanged.
			/// </summary>
			[MethodImpl(MethodImplOptions.NoInlining)]
			public Testing_SetChallengeScore.Ret SetChallengeScore(int score)
			{
				return connection.Send<Testing_SetChallengeScore.Arg, Testing_SetChallengeScore.Ret>(
					"Testing", "SetChallengeScore",
					new Testing_SetChallengeScore.Arg(score));
			}

			/// <summary>
			/// Callback form of SetChallengeScore. The same int reaches the Arg constructor with no
			/// range test.
			/// </summary>
			[MethodImpl(MethodImplOptions.NoInlining)]
			public void SetChallengeScoreAsync(int score, Action<Testing_SetChallengeScore.Ret> callback, Action<LogicError> errorCallback)
			{
				connection.SendAsync<Testing_SetChallengeScore.Arg, Testing_SetChallengeScore.Ret>(
					"Testing", "SetChallengeScore",
					new Testing_SetChallengeScore.Arg(score), callback, errorCallback);
			}

			/// <summary>
			/// winCount is passed straight into the Arg, so a negative count is sent as given.
			/// </summary>
			[MethodImpl(MethodImplOptions.NoInlining)]
			public Testing_SetChallengeDailyWinCount.Ret SetChallengeDailyWinCount(int winCount)
			{
				return connection.Send<Testing_SetChallengeDailyWinCount.Arg, Testing_SetChallengeDailyWinCount.Ret>(
					"Testing", "SetChallengeDailyWinCount",
					new Testing_SetChallengeDailyWinCount.Arg(winCount));
			}

			/// <summary>
			/// Async twin of SetChallengeDailyWinCount. It must keep the same operation name and
			/// Arg type.
			/// </summary>
			[MethodImpl(MethodImplOptions.NoInlining)]
			public void SetChallengeDailyWinCountAsync(int winCount, Action<Testing_SetChallengeDailyWinCount.Ret> callback, Action<LogicError> errorCallback)
			{
				connection.SendAsync<Testing_SetChallengeDailyWinCount.Arg, Testing_SetChallengeDailyWinCount.Ret>(
					"Testing", "SetChallengeDailyWinCount",
					new Testing_SetChallengeDailyWinCount.Arg(winCount), callback, errorCallback);
			}

			/// <summary>
			/// stageType and stageId are both strings, so the compiler cannot catch them passed in
			/// the wrong order. Callers must give the type first and the id second, matching the
			/// Arg constructor.
			/// </summary>
			[MethodImpl(MethodImplOptions.NoInlining)]
			public Testing_SetStoryProgress.Ret SetStoryProgress(string stageType, string stageId)
			{
				return connection.Send<Testing_SetStoryProgress.Arg, Testing_SetStoryProgress.Ret>(
					"Testing", "SetStoryProgress",
					new Testing_SetStoryProgress.Arg(stageType, stageId));
			}

			/// <summary>
			/// Async twin of SetStoryProgress, with the same string order: stageType, then stageId.
			/// </summary>
			[MethodImpl(MethodImplOptions.NoInlining)]
			public void SetStoryProgressAsync(string stageType, string stageId, Action<Testing_SetStoryProgress.Ret> callback, Action<LogicError> errorCallback)
			{
				connection.SendAsync<Testing_SetStoryProgress.Arg, Testing_SetStoryProgress.Ret>(
					"Testing", "SetStoryProgress",
					new Testing_SetStoryProgress.Arg(stageType, stageId), callback, errorCallback);
			}

			/// <summary>
			/// The name SetStotyStars appears both as the method and as the string, and only the
			/// string is sent, so renaming the C# method alone would not change what is sent. The
			/// stars list goes to the Arg constructor as the caller's List object, unchecked even
			/// when empty or null.
			/// </summary>
			[MethodImpl(MethodImplOptions.NoInlining)]
			public Testing_SetStotyStars.Ret SetStotyStars(string stageType, string stageId, List<bool> stars)
			{
				return connection.Send<Testing_SetStotyStars.Arg, Testing_SetStotyStars.Ret>(
					"Testing", "SetStotyStars",
					new Testing_SetStotyStars.Arg(stageType, stageId, stars));
			}

			/// <summary>
			/// Callback form of SetStotyStars. Its three arguments keep the same order as the
			/// blocking form.
			/// </summary>
			[MethodImpl(MethodImplOptions.NoInlining)]
			public void SetStotyStarsAsync(string stageType, string stageId, List<bool> stars, Action<Testing_SetStotyStars.Ret> callback, Action<LogicError> errorCallback)
			{
				connection.SendAsync<Testing_SetStotyStars.Arg, Testing_SetStotyStars.Ret>(
					"Testing", "SetStotyStars",
					new Testing_SetStotyStars.Arg(stageType, stageId, stars), callback, errorCallback);
			}

			/// <summary>
			/// AddLeader and RemoveLeader take the same leaderName string and differ only in
			/// operation name and types.
			/// </summary>
			[MethodImpl(MethodImplOptions.NoInlining)]
			public Testing_AddLeader.Ret AddLeader(string leaderName)
			{
				return connection.Send<Testing_AddLeader.Arg, Testing_AddLeader.Ret>(
					"Testing", "AddLeader",
					new Testing_AddLeader.Arg(leaderName));
			}

			/// <summary>
			/// Async twin of AddLeader. leaderName is forwarded without validation.
			/// </summary>
			[MethodImpl(MethodImplOptions.NoInlining)]
			public void AddLeaderAsync(string leaderName, Action<Testing_AddLeader.Ret> callback, Action<LogicError> errorCallback)
			{
				connection.SendAsync<Testing_AddLeader.Arg, Testing_AddLeader.Ret>(
					"Testing", "AddLeader",
					new Testing_AddLeader.Arg(leaderName), callback, errorCallback);
			}

			/// <summary>
			/// Mirror of AddLeader with the RemoveLeader name and types. The two must not share an
			/// operation string.
			/// </summary>
			[MethodImpl(MethodImplOptions.NoInlining)]
			public Testing_RemoveLeader.Ret RemoveLeader(string leaderName)
			{
				return connection.Send<Testing_RemoveLeader.Arg, Testing_RemoveLeader.Ret>(
					"Testing", "RemoveLeader",
					new Testing_RemoveLeader.Arg(leaderName));
			}

			/// <summary>
			/// Callback form of RemoveLeader. Any result or LogicError arrives through the
			/// delegates.
			/// </summary>
			[MethodImpl(MethodImplOptions.NoInlining)]
			public void RemoveLeaderAsync(string leaderName, Action<Testing_RemoveLeader.Ret> callback, Action<LogicError> errorCallback)
			{
				connection.SendAsync<Testing_RemoveLeader.Arg, Testing_RemoveLeader.Ret>(
					"Testing", "RemoveLeader",
					new Testing_RemoveLeader.Arg(leaderName), callback, errorCallback);
			}

			/// <summary>
			/// Takes no input, sends an empty Arg, and returns Send's Ret as is.
			/// </summary>
			[MethodImpl(MethodImplOptions.NoInlining)]
			public Testing_ResetDailyMission.Ret ResetDailyMission()
			{
				return connection.Send<Testing_ResetDailyMission.Arg, Testing_ResetDailyMission.Ret>(
					"Testing", "ResetDailyMission",
					new Testing_ResetDailyMission.Arg());
			}

			/// <summary>
			/// Async twin of ResetDailyMission.
			/// </summary>
			[MethodImpl(MethodImplOptions.NoInlining)]
			public void ResetDailyMissionAsync(Action<Testing_ResetDailyMission.Ret> callback, Action<LogicError> errorCallback)
			{
				connection.SendAsync<Testing_ResetDailyMission.Arg, Testing_ResetDailyMission.Ret>(
					"Testing", "ResetDailyMission",
					new Testing_ResetDailyMission.Arg(), callback, errorCallback);
			}

			/// <summary>
			/// Parameterless request under the name ForceResetTrial. Send's Ret is returned without
			/// inspection.
			/// </summary>
			[MethodImpl(MethodImplOptions.NoInlining)]
			public Testing_ForceResetTrial.Ret ForceResetTrial()
			{
				return connection.Send<Testing_ForceResetTrial.Arg, Testing_ForceResetTrial.Ret>(
					"Testing", "ForceResetTrial",
					new Testing_ForceResetTrial.Arg());
			}

			/// <summary>
			/// Callback form of ForceResetTrial, using the same empty Arg and the same strings.
			/// </summary>
			[MethodImpl(MethodImplOptions.NoInlining)]
			public void ForceResetTrialAsync(Action<Testing_ForceResetTrial.Ret> callback, Action<LogicError> errorCallback)
			{
				connection.SendAsync<Testing_ForceResetTrial.Arg, Testing_ForceResetTrial.Ret>(
					"Testing", "ForceResetTrial",
					new Testing_ForceResetTrial.Arg(), callback, errorCallback);
			}

			/// <summary>
			/// productId is wrapped as is; no lookup or validation of the product happens on this
			/// side.
			/// </summary>
			[MethodImpl(MethodImplOptions.NoInlining)]
			public Testing_DeliverInAppPurchaseData.Ret DeliverInAppPurchaseData(string productId)
			{
				return connection.Send<Testing_DeliverInAppPurchaseData.Arg, Testing_DeliverInAppPurchaseData.Ret>(
					"Testing", "DeliverInAppPurchaseData",
					new Testing_DeliverInAppPurchaseData.Arg(productId));
			}

			/// <summary>
			/// Async twin of DeliverInAppPurchaseData. The same productId string reaches the Arg
			/// unchanged.
			/// </summary>
			[MethodImpl(MethodImplOptions.NoInlining)]
			public void DeliverInAppPurchaseDataAsync(string productId, Action<Testing_DeliverInAppPurchaseData.Ret> callback, Action<LogicError> errorCallback)
			{
				connection.SendAsync<Testing_DeliverInAppPurchaseData.Arg, Testing_DeliverInAppPurchaseData.Ret>(
					"Testing", "DeliverInAppPurchaseData",
					new Testing_DeliverInAppPurchaseData.Arg(productId), callback, errorCallback);
			}

			/// <summary>
			/// Sends an empty Arg named ForceTimeoutLose and returns whatever Ret Send produces.
			/// </summary>
			[MethodImpl(MethodImplOptions.NoInlining)]
			public Testing_ForceTimeoutLose.Ret ForceTimeoutLose()
			{
				return connection.Send<Testing_ForceTimeoutLose.Arg, Testing_ForceTimeoutLose.Ret>(
					"Testing", "ForceTimeoutLose",
					new Testing_ForceTimeoutLose.Arg());
			}

			/// <summary>
			/// Callback form of ForceTimeoutLose.
			/// </summary>
			[MethodImpl(MethodImplOptions.NoInlining)]
			public void ForceTimeoutLoseAsync(Action<Testing_ForceTimeoutLose.Ret> callback, Action<LogicError> errorCallback)
			{
				connection.SendAsync<Testing_ForceTimeoutLose.Arg, Testing_ForceTimeoutLose.Ret>(
					"Testing", "ForceTimeoutLose",
					new Testing_ForceTimeoutLose.Arg(), callback, errorCallback);
			}

			/// <summary>
			/// Parameterless request. The generic arguments and the string must all name
			/// ForceRemoveCardRequest.
			/// </summary>
			[MethodImpl(MethodImplOptions.NoInlining)]
			public Testing_ForceRemoveCardRequest.Ret ForceRemoveCardRequest()
			{
				return connection.Send<Testing_ForceRemoveCardRequest.Arg, Testing_ForceRemoveCardRequest.Ret>(
					"Testing", "ForceRemoveCardRequest",
					new Testing_ForceRemoveCardRequest.Arg());
			}

			/// <summary>
			/// Async twin of ForceRemoveCardRequest, passing both delegates straight to SendAsync.
			/// </summary>
			[MethodImpl(MethodImplOptions.NoInlining)]
			public void ForceRemoveCardRequestAsync(Action<Testing_ForceRemoveCardRequest.Ret> callback, Action<LogicError> errorCallback)
			{
				connection.SendAsync<Testing_ForceRemoveCardRequest.Arg, Testing_ForceRemoveCardRequest.Ret>(
					"Testing", "ForceRemoveCardRequest",
					new Testing_ForceRemoveCardRequest.Arg(), callback, errorCallback);
			}

			/// <summary>
			/// Sends an empty Arg for ForceResetCardDonationCount and returns the Ret unchanged.
			/// </summary>
			[MethodImpl(MethodImplOptions.NoInlining)]
			public Testing_ForceResetCardDonationCount.Ret ForceResetCardDonationCount()
			{
				return connection.Send<Testing_ForceResetCardDonationCount.Arg, Testing_ForceResetCardDonationCount.Ret>(
					"Testing", "ForceResetCardDonationCount",
					new Testing_ForceResetCardDonationCount.Arg());
			}

			/// <summary>
			/// Callback form of ForceResetCardDonationCount.
			/// </summary>
			[MethodImpl(MethodImplOptions.NoInlining)]
			public void ForceResetCardDonationCountAsync(Action<Testing_ForceResetCardDonationCount.Ret> callback, Action<LogicError> errorCallback)
			{
				connection.SendAsync<Testing_ForceResetCardDonationCount.Arg, Testing_ForceResetCardDonationCount.Ret>(
					"Testing", "ForceResetCardDonationCount",
					new Testing_ForceResetCardDonationCount.Arg(), callback, errorCallback);
			}

			/// <summary>
			/// Block and Unblock take the same featureName and are forwarded the same way. Because
			/// each blocking call waits on Send before returning, calling Block then Unblock sends
			/// the two requests in that order.
			/// </summary>
			[MethodImpl(MethodImplOptions.NoInlining)]
			public Testing_Block.Ret Block(string featureName)
			{
				return connection.Send<Testing_Block.Arg, Testing_Block.Ret>(
					"Testing", "Block",
					new Testing_Block.Arg(featureName));
			}

			/// <summary>
			/// Each Async call only hands its request to SendAsync. Nothing in this class orders a
			/// BlockAsync against a later UnblockAsync.
			/// </summary>
			[MethodImpl(MethodImplOptions.NoInlining)]
			public void BlockAsync(string featureName, Action<Testing_Block.Ret> callback, Action<LogicError> errorCallback)
			{
				connection.SendAsync<Testing_Block.Arg, Testing_Block.Ret>(
					"Testing", "Block",
					new Testing_Block.Arg(featureName), callback, errorCallback);
			}

			/// <summary>
			/// Counterpart of Block, differing only in the operation name and the Arg/Ret types.
			/// </summary>
			[MethodImpl(MethodImplOptions.NoInlining)]
			public Testing_Unblock.Ret Unblock(string featureName)
			{
				return connection.Send<Testing_Unblock.Arg, Testing_Unblock.Ret>(
					"Testing", "Unblock",
					new Testing_Unblock.Arg(featureName));
			}

			/// <summary>
			/// Async twin of Unblock. featureName is forwarded unchecked.
			/// </summary>
			[MethodImpl(MethodImplOptions.NoInlining)]
			public void UnblockAsync(string featureName, Action<Testing_Unblock.Ret> callback, Action<LogicError> errorCallback)
			{
				connection.SendAsync<Testing_Unblock.Arg, Testing_Unblock.Ret>(
					"Testing", "Unblock",
					new Testing_Unblock.Arg(featureName), callback, errorCallback);
			}

			/// <summary>
			/// Parameterless request named ForceRefreshShop. The Ret is returned as Send gives it.
			/// </summary>
			[MethodImpl(MethodImplOptions.NoInlining)]
			public Testing_ForceRefreshShop.Ret ForceRefreshShop()
			{
				return connection.Send<Testing_ForceRefreshShop.Arg, Testing_ForceRefreshShop.Ret>(
					"Testing", "ForceRefreshShop",
					new Testing_ForceRefreshShop.Arg());
			}

			/// <summary>
			/// Callback form of ForceRefreshShop.
			/// </summary>
			[MethodImpl(MethodImplOptions.NoInlining)]
			public void ForceRefreshShopAsync(Action<Testing_ForceRefreshShop.Ret> callback, Action<LogicError> errorCallback)
			{
				connection.SendAsync<Testing_ForceRefreshShop.Arg, Testing_ForceRefreshShop.Ret>(
					"Testing", "ForceRefreshShop",
					new Testing_ForceRefreshShop.Arg(), callback, errorCallback);
			}

			/// <summary>
			/// itemName is wrapped as is, so an empty or null name is sent without complaint from
			/// this side.
			/// </summary>
			[MethodImpl(MethodImplOptions.NoInlining)]
			public Testing_ClearShopPurchaseRecord.Ret ClearShopPurchaseRecord(string itemName)
			{
				return connection.Send<Testing_ClearShopPurchaseRecord.Arg, Testing_ClearShopPurchaseRecord.Ret>(
					"Testing", "ClearShopPurchaseRecord",
					new Testing_ClearShopPurchaseRecord.Arg(itemName));
			}

			/// <summary>
			/// Async twin of ClearShopPurchaseRecord, using the same itemName and operation string.
			/// </summary>
			[MethodImpl(MethodImplOptions.NoInlining)]
			public void ClearShopPurchaseRecordAsync(string itemName, Action<Testing_ClearShopPurchaseRecord.Ret> callback, Action<LogicError> errorCallback)
			{
				connection.SendAsync<Testing_ClearShopPurchaseRecord.Arg, Testing_ClearShopPurchaseRecord.Ret>(
					"Testing", "ClearShopPurchaseRecord",
					new Testing_ClearShopPurchaseRecord.Arg(itemName), callback, errorCallback);
			}

			/// <summary>
			/// Sends an empty Arg named ClearCardGrind and returns the resulting Ret.
			/// </summary>
			[MethodImpl(MethodImplOptions.NoInlining)]
			public Testing_ClearCardGrind.Ret ClearCardGrind()
			{
				return connection.Send<Testing_ClearCardGrind.Arg, Testing_ClearCardGrind.Ret>(
					"Testing", "ClearCardGrind",
					new Testing_ClearCardGrind.Arg());
			}

			/// <summary>
			/// Callback form of ClearCardGrind.
			/// </summary>
			[MethodImpl(MethodImplOptions.NoInlining)]
			public void ClearCardGrindAsync(Action<Testing_ClearCardGrind.Ret> callback, Action<LogicError> errorCallback)
			{
				connection.SendAsync<Testing_ClearCardGrind.Arg, Testing_ClearCardGrind.Ret>(
					"Testing", "ClearCardGrind",
					new Testing_ClearCardGrind.Arg(), callback, errorCallback);
			}

			/// <summary>
			/// eventStageId is the only argument and reaches the Arg unchanged.
			/// </summary>
			[MethodImpl(MethodImplOptions.NoInlining)]
			public Testing_ResetEventStage.Ret ResetEventStage(string eventStageId)
			{
				return connection.Send<Testing_ResetEventStage.Arg, Testing_ResetEventStage.Ret>(
					"Testing", "ResetEventStage",
					new Testing_ResetEventStage.Arg(eventStageId));
			}

			/// <summary>
			/// Async twin of ResetEventStage.
			/// </summary>
			[MethodImpl(MethodImplOptions.NoInlining)]
			public void ResetEventStageAsync(string eventStageId, Action<Testing_ResetEventStage.Ret> callback, Action<LogicError> errorCallback)
			{
				connection.SendAsync<Testing_ResetEventStage.Arg, Testing_ResetEventStage.Ret>(
					"Testing", "ResetEventStage",
					new Testing_ResetEventStage.Arg(eventStageId), callback, errorCallback);
			}

			/// <summary>
			/// Parameterless request named ResetEventQuest. No state is touched on this side.
			/// </summary>
			[MethodImpl(MethodImplOptions.NoInlining)]
			public Testing_ResetEventQuest.Ret ResetEventQuest()
			{
				return connection.Send<Testing_ResetEventQuest.Arg, Testing_ResetEventQuest.Ret>(
					"Testing", "ResetEventQuest",
					new Testing_ResetEventQuest.Arg());
			}

			/// <summary>
			/// Callback form of ResetEventQuest, with results delivered only through the delegates.
			/// </summary>
			[MethodImpl(MethodImplOptions.NoInlining)]
			public void ResetEventQuestAsync(Action<Testing_ResetEventQuest.Ret> callback, Action<LogicError> errorCallback)
			{
				connection.SendAsync<Testing_ResetEventQuest.Arg, Testing_ResetEventQuest.Ret>(
					"Testing", "ResetEventQuest",
					new Testing_ResetEventQuest.Arg(), callback, errorCallback);
			}

			/// <summary>
			/// msgId is forwarded without a range check. AddTemplateLocalizedMsg and
			/// RemoveLocalizedMsg both take a plain int id.
			/// </summary>
			[MethodImpl(MethodImplOptions.NoInlining)]
			public Testing_AddTemplateLocalizedMsg.Ret AddTemplateLocalizedMsg(int msgId)
			{
				return connection.Send<Testing_AddTemplateLocalizedMsg.Arg, Testing_AddTemplateLocalizedMsg.Ret>(
					"Testing", "AddTemplateLocalizedMsg",
					new Testing_AddTemplateLocalizedMsg.Arg(msgId));
			}

			/// <summary>
			/// Async twin of AddTemplateLocalizedMsg.
			/// </summary>
			[MethodImpl(MethodImplOptions.NoInlining)]
			public void AddTemplateLocalizedMsgAsync(int msgId, Action<Testing_AddTemplateLocalizedMsg.Ret> callback, Action<LogicError> errorCallback)
			{
				connection.SendAsync<Testing_AddTemplateLocalizedMsg.Arg, Testing_AddTemplateLocalizedMsg.Ret>(
					"Testing", "AddTemplateLocalizedMsg",
					new Testing_AddTemplateLocalizedMsg.Arg(msgId), callback, errorCallback);
			}

			/// <summary>
			/// Counterpart of AddTemplateLocalizedMsg that takes the same kind of int msgId under
			/// its own operation name.
			/// </summary>
			[MethodImpl(MethodImplOptions.NoInlining)]
			public Testing_RemoveLocalizedMsg.Ret RemoveLocalizedMsg(int msgId)
			{
				return connection.Send<Testing_RemoveLocalizedMsg.Arg, Testing_RemoveLocalizedMsg.Ret>(
					"Testing", "RemoveLocalizedMsg",
					new Testing_RemoveLocalizedMsg.Arg(msgId));
			}

			/// <summary>
			/// Callback form of RemoveLocalizedMsg.
			/// </summary>
			[MethodImpl(MethodImplOptions.NoInlining)]
			public void RemoveLocalizedMsgAsync(int msgId, Action<Testing_RemoveLocalizedMsg.Ret> callback, Action<LogicError> errorCallback)
			{
				connection.SendAsync<Testing_RemoveLocalizedMsg.Arg, Testing_RemoveLocalizedMsg.Ret>(
					"Testing", "RemoveLocalizedMsg",
					new Testing_RemoveLocalizedMsg.Arg(msgId), callback, errorCallback);
			}

			/// <summary>
			/// Four arguments go to the Arg constructor in order: two strings, then two ints. Each
			/// pair shares a type, so swapping eventStageGroupId with tableKey, or titleId with
			/// contentId, compiles and sends the values in the wrong fields.
			/// </summary>
			[MethodImpl(MethodImplOptions.NoInlining)]
			public Testing_AddEventNews.Ret AddEventNews(string eventStageGroupId, string tableKey, int titleId, int contentId)
			{
				return connection.Send<Testing_AddEventNews.Arg, Testing_AddEventNews.Ret>(
					"Testing", "AddEventNews",
					new Testing_AddEventNews.Arg(eventStageGroupId, tableKey, titleId, contentId));
			}

			/// <summary>
			/// Async twin of AddEventNews. It must keep the same four-argument order as the
			/// blocking form.
			/// </summary>
			[MethodImpl(MethodImplOptions.NoInlining)]
			public void AddEventNewsAsync(string eventStageGroupId, string tableKey, int titleId, int contentId, Action<Testing_AddEventNews.Ret> callback, Action<LogicError> errorCallback)
			{
				connection.SendAsync<Testing_AddEventNews.Arg, Testing_AddEventNews.Ret>(
					"Testing", "AddEventNews",
					new Testing_AddEventNews.Arg(eventStageGroupId, tableKey, titleId, contentId), callback, errorCallback);
			}

			/// <summary>
			/// Takes only tableKey, one of the four values that AddEventNews sends.
			/// </summary>
			[MethodImpl(MethodImplOptions.NoInlining)]
			public Testing_RemoveEventNews.Ret RemoveEventNews(string tableKey)
			{
				return connection.Send<Testing_RemoveEventNews.Arg, Testing_RemoveEventNews.Ret>(
					"Testing", "RemoveEventNews",
					new Testing_RemoveEventNews.Arg(tableKey));
			}

			/// <summary>
			/// Async twin of RemoveEventNews, forwarding tableKey and both delegates unchanged.
			/// </summary>
			[MethodImpl(MethodImplOptions.NoInlining)]
			public void RemoveEventNewsAsync(string tableKey, Action<Testing_RemoveEventNews.Ret> callback, Action<LogicError> errorCallback)
			{
				connection.SendAsync<Testing_RemoveEventNews.Arg, Testing_RemoveEventNews.Ret>(
					"Testing", "RemoveEventNews",
					new Testing_RemoveEventNews.Arg(tableKey), callback, errorCallback);
			}
		}
	}
}
