/*
 * Drives the special-mission collection reward UI from two messages. A popup request builds the
 * card-collection and star-collection reward views for a chapter and then shows the popup. A
 * reward request is routed by collection type to the matching RPC call. On success, it shows a
 * mail reward modal, finds the chapter again by index, rebuilds that one reward view from current
 * data and asks for the special-ops reddot to update. Each collection is identified by a key made
 * of difficulty, "Card_" or "Star_", and chapter number, and the same key selects the DB entry and
 * the user's progress row.
 */
using Melvezo;
using MVTCG.Network;
using ZenviRen.Data;
using ZenviRen.UI.SpecialMission;
using ZenviRen.Protocol;
using ZenviRen.UI.Modal;
using System.Linq;
using SpecialMissionChapterData = ZenviRen.Data.SpecialMissionChapterData;

namespace ZenviRen
{
	class SpecialMissionCollection : Module
	{
		[Injection]
		ServerDataModule serverData;
		[Injection]
		CardModule cardModule;
		[Injection]
		StoryHistoryModule storyModule;

		[Melvezo.Handler]
		void OnHandle(SpecialMissionUI.SpecialMissionRewardPopupCall msg)
		{
			// Both reward views are initialised before Show is dispatched, so the popup opens
			// after its content messages have been sent.
			InitializeCardRewardUI(msg.ChapterData);
			InitializeSubMissionRewardUI(msg.ChapterData);

			var eff = new SpecialMissionRewardPopup.Show();
			eff.ChapterData = msg.ChapterData;
			eff.Dispatch();
		}

		[Melvezo.Handler]
		void OnHandle(SpecialMissionCollectionGauge.RequestReward msg)
		{
			// An unrecognised collection type is only logged, and no server request is made.
			switch (msg.CollectionType)
			{
				case CollectionType.SpecialCard:
					ReceiveCardCollectingCompletionRewardFromServer(msg.Key, msg.ChapterIndex);
					break;

				case CollectionType.SpecialStar:
					ReceiveStarCollectingCompletionRewardFromServer(msg.Key, msg.ChapterIndex);
					break;

				default:
					Trace.Error("올바르지않은 CollectionType 입니다. " + msg.CollectionType);
					break;
			}
		}

		void InitializeCardRewardUI(SpecialMissionChapterData chapterData)
		{
			// For example, a Difficulty that renders as "Hard" with ChapterNumber 2 gives the key
			// "HardCard_2".
			var key = chapterData.Difficulty + "Card_" + chapterData.ChapterNumber;
			var data = DB.CollectionDataRepository.CollectionDictionary[key];
			var rewards = data.Rewards;
			var collectionRow = this.serverData.User.ProgressRewardRow.ReadByKey(key);

			var eff = new CardRewardUI.Initailize();
			eff.Key = key;
			eff.ChapterIndex = chapterData.Index;
			eff.CollectionCardNameList = data.CardNameList;
			// This keeps, in their original order, the names for which cardModule.GetCard returns
			// non-null, so it is a subset of CollectionCardNameList.
			eff.HaveCardNameList = data.CardNameList.FindAll(x => cardModule.GetCard(x) != null);
			eff.Rewards = rewards;
			eff.CollectionRow = collectionRow;
			eff.RewardImage = data.CompleteProductImage;
			eff.Dispatch();
		}

		void InitializeSubMissionRewardUI(SpecialMissionChapterData chapterData)
		{
			var clearCount = 0;
			var totalCount = 0;
			foreach (var data in chapterData.Missions)
			{
				clearCount += storyModule.GetSubQuestClearCount(data.ID);
				// Each mission adds a fixed 3 to the total, whatever its own clear count is. For
				// example, four missions that cleared 3, 1, 0 and 2 give a ClearCount of 6 and a
				// TotalCount of 12.
				totalCount += 3;
			}

			// The key differs from the card key only by "Star_", so the star and card rewards of
			// one chapter read separate progress rows.
			var key = chapterData.Difficulty + "Star_" + chapterData.ChapterNumber;
			var collectionData = DB.CollectionDataRepository.CollectionDictionary[key];
			var rewards = collectionData.Rewards;
			var collectionRow = this.serverData.User.ProgressRewardRow.ReadByKey(key);

			var eff = new SubMissionRewardUI.Initialize();
			eff.Key = key;
			eff.ChapterIndex = chapterData.Index;
			eff.StageDifficulty = chapterData.Difficulty;
			eff.ClearCount = clearCount;
			eff.TotalCount = totalCount;
			eff.Rewards = rewards;
			eff.CollectionRow = collectionRow;
			eff.RewardImage = collectionData.CompleteProductImage;
			eff.Dispatch();
		}

		void ReceiveCardCollectingCompletionRewardFromServer(string requestRewardKey, int chapterIndex)
		{
			var rpc = GameSystem.FindModule<RPCModule>();
			// On success, the card view is rebuilt so it reads the progress row again. On failure,
			// the error is only logged and the UI is left unchanged.
			rpc.Collection.ReceiveCardRewardAsync(
				requestRewardKey,
				result =>
				{
					ShowReceiveRewardResult();
					var chapterData = GetSpecialMissionChapterDataFromDB(chapterIndex);
					InitializeCardRewardUI(chapterData);
					new ReddotMessage.UpdateSpecialOpsReddotCall().Dispatch();
				},
				result => Trace.Error("ReceiveRewardAsync is Failed: " + result.msg));
		}

		void ReceiveStarCollectingCompletionRewardFromServer(string requestRewardKey, int chapterIndex)
		{
			var rpc = GameSystem.FindModule<RPCModule>();
			// Unlike the card request, the star request also sends the chapter index as a string.
			rpc.Collection.ReceiveStarRewardAsync(
				requestRewardKey,
			chapterIndex.ToString(),
			result =>
			{
				ShowReceiveRewardResult();
				var chapterData = GetSpecialMissionChapterDataFromDB(chapterIndex);
				InitializeSubMissionRewardUI(chapterData);
				new ReddotMessage.UpdateSpecialOpsReddotCall().Dispatch();
			},
			result => Trace.Error("ReceiveRewardAsync is Failed: " + result.msg));
		}

		void ShowReceiveRewardResult()
		{
			// Card and star rewards share this single key, both for taking mail rewards and for
			// the modal.
			var rewardKey = "COLLECTION_REWARD";
			var rewardDataList = PopRewardMailDataFromMailModule(rewardKey);
			var eff = new ModalModule.OpenMailRewardCall();
			eff.RewardKey = rewardKey;
			eff.RewardDataList = rewardDataList;
			eff.Dispatch();
		}

		System.Collections.Generic.List<UI.MailRewardData> PopRewardMailDataFromMailModule(string key)
		{
			var module = GameSystem.FindModule<MailModule>();
			// This returns whatever MailModule.PopRewards gives back for the key.
			return module.PopRewards(key);
		}

		SpecialMissionChapterData GetSpecialMissionChapterDataFromDB(int chapterIndex)
		{
			// This is a linear search over every chapter for a matching Index, which is a
			// different field from the ChapterNumber used in keys. List.Find returns null when no
			// chapter matches.
			return DB.SpecialMissionDataManager.ChapterDataTable.Values.ToList().Find(data => data.Index == chapterIndex);
		}
    }
}
