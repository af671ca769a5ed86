/*
 * Builds the card book screen's per-tab scroll data from the collection repositories and the
 * player's seen and owned cards, sorts each tab's card lists, and drives the card book UI through
 * dispatched messages. OnRegistered sets each tab's default sort, builds and sorts the data, sends
 * the initial reward flags, pushes a history entry and creates a Tapjoy placement. The tab-change
 * handler records the current tab, which the sort handler later reads to choose which tab to
 * re-sort. The reward handler calls the server and, on success, shows the popped mail rewards and
 * refreshes the row and the indicator.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using static ZenviRen.Data.DB;
using ZenviRen.Protocol;
using static ZenviRen.Protocol.SilvervineRPC;
using ZenviRen.UI;
using EvtaRel.Data;
using Melvezo;
using JetBrains.Annotations;
using MVTCG.Network;
using Sirenix.Utilities;
using UnityEngine;
using CardData = EvtaRel.Data.CardData;
using IndicatorData = ZenviRen.Data.IndicatorData;

namespace ZenviRen
{
	public class CardBookSceneModule : Module
	{
		[Injection]
		private CardModule cardModule;
		
		[Injection]
		private CollectionModule collectionModule;

		#region Initilaize

		/// <summary>
		/// One list per tab, filled once by InitializeScrollData; the handlers and Sort index it
		/// directly, so all three tab keys must be present.
		/// </summary>
		private Dictionary<CollectionType, List<CollectionsScrollData>> scrollDataDic = new Dictionary<CollectionType, List<CollectionsScrollData>>();
		/// <summary>
		/// Current sort for each tab; the sort handler overwrites only the current tab's entry.
		/// </summary>
		private Dictionary<CollectionType, SortType> sortTypeDick = new Dictionary<CollectionType, SortType>();

		/// <summary>
		/// Set by the tab-change handler; until then it holds the enum's default value.
		/// </summary>
		private CollectionType collectionType;

		#endregion

		public override void OnRegistered()
		{
			base.OnRegistered();

			// These defaults must exist before the Sort calls below read them.
			sortTypeDick.Add(CollectionType.TeamCard, SortType.None);
			sortTypeDick.Add(CollectionType.Minion, SortType.None);
			sortTypeDick.Add(CollectionType.SeasonCard, SortType.Rarity);

			// Must run before Sort, which indexes scrollDataDic by tab.
			InitializeScrollData();

			Sort(CollectionType.TeamCard, sortTypeDick[CollectionType.TeamCard]);
			Sort(CollectionType.Minion, sortTypeDick[CollectionType.Minion]);
			Sort(CollectionType.SeasonCard, sortTypeDick[CollectionType.SeasonCard]);

			new CardBookUI.Initialize
			{
				HasNotReceivedTeamReward = collectionModule.HasNotReceivedCardReward(CollectionType.TeamCard),
				HasNotReceivedMinionReward = collectionModule.HasNotReceivedCardReward(CollectionType.Minion),
				HasNotReceivedSeasonReward = collectionModule.HasNotReceivedCardReward(CollectionType.SeasonCard)
			}.Dispatch(null);

			var pushHistory = new UIHistoryModule.PushHistory();
			pushHistory.Name = "Collection";
			pushHistory.NameKey = "Text/UIHistory/UIHistoryData/Name/CardBook";
			pushHistory.OnBack = () =>
			{
				new MVStateModule.SwitchToState(MVStateModule.State.MainMenu)
					.Dispatch(null);
			};

			pushHistory.Dispatch(null);

			var tjPlacement = new ToyModule.CreateTapjoyPlacement
			{
				placementID = "EnterCardCollection"
			};

			tjPlacement.Dispatch(null);
		}

		private void InitializeScrollData()
		{
			var scrollDataList = new List<CollectionsScrollData>();
			// Names of every card the player has seen, held in a set so each membership check
			// below is a hash lookup.
			var findedCardSet = cardModule.GetAllSeenCards().Select(x => x.cardName.RawValue).ToHashSet();

			foreach (var cardCollection in CollectionDataRepository.CollectionDictionary.Values)
			{
				// Minion rows come from MinionCollectionDictionary instead; the "Minion" entry
				// here is read only by the tab-change handler for the tab-wide reward.
				if (cardCollection.Type == CollectionType.Minion)
				{
					continue;
				}

				// Find lists seen cards, Have lists owned cards (GetCard not null); both keep
				// CardNameList order.
				var scrollData = new CollectionsScrollData
				{
					Toggle = false,
					Type = cardCollection.Type,
					Name = cardCollection.Name,
					DisplayNameKey = cardCollection.DisplayNameKey,
					TeamDescriptionKey = cardCollection.TeamDescriptionKey,
					Rewards = cardCollection.Rewards,
					CardDataList = cardCollection.CardNameList.Select(x => CardDataRepository.GetCardData(x)).ToList(),
					FindCardNameList = cardCollection.CardNameList.FindAll(x => findedCardSet.Contains(x)),
					HaveCardNameList = cardCollection.CardNameList.FindAll(
						x => cardModule.GetCard(x) is not null),
					RewardImage = cardCollection.CompleteProductImage
				};
				
				scrollDataList.Add(scrollData);
			}

			foreach (var minionCollection in CollectionDataRepository.MinionCollectionDictionary.Values)
			{
				// Minion card names are one slash-separated string, so "A/B" yields the two names
				// "A" and "B".
				var cardNameList = minionCollection.CardNameList.Split('/').ToList();

				// Minion rows carry no Rewards or RewardImage; the tab's reward is sent separately
				// as MinionRewardData.
				var scrollData = new CollectionsScrollData
				{
					Toggle = false,
					Type = CollectionType.Minion,
					Name = minionCollection.Name,
					DisplayNameKey = minionCollection.DisplayNameKey,
					TeamDescriptionKey = minionCollection.TeamDescriptionKey,
					CardDataList = cardNameList.Select(x => CardDataRepository.GetCardData(x)).ToList(),
					FindCardNameList = cardNameList.FindAll(x => findedCardSet.Contains(x)),
					HaveCardNameList = cardNameList.FindAll(
						x => cardModule.GetCard(x) is not null),
				};

				scrollDataList.Add(scrollData);
			}
			
			// Rows are partitioned by Type; a row whose type is none of these three lands in no
			// list.
			scrollDataDic.Add(CollectionType.TeamCard, scrollDataList.FindAll(x => x.Type == CollectionType.TeamCard));
			
			scrollDataDic.Add(CollectionType.Minion, scrollDataList.FindAll(x => x.Type == CollectionType.Minion));
			
			scrollDataDic.Add(CollectionType.SeasonCard, scrollDataList.FindAll(x => x.Type == CollectionType.SeasonCard));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		[Handler]
		private void Handler(CardBookUI.ChangeTab msg)
		{
			collectionType = msg.Type;

			var dataList = scrollDataDic[collectionType];

			foreach (var data in dataList)
			{
				data.Toggle = false;
			}

			// Only the first row starts expanded; an empty list for the tab would make this index
			// throw.
			dataList[0].Toggle = true;

			if (msg.Type is CollectionType.Minion)
			{
				var key = "Minion";
				// The indexer throws if no collection is stored under "Minion".
				var collectionData = CollectionDataRepository.CollectionDictionary[key];

				new CardBookUI.UpdateMinionCollections
				{
					SortType = sortTypeDick[collectionType],
					DataList = scrollDataDic[collectionType],
					HasNotReceivedTeamReward = collectionModule.HasNotReceivedCardReward(CollectionType.TeamCard),
					HasNotReceivedMinionReward = collectionModule.HasNotReceivedCardReward(CollectionType.Minion),
					HasNotReceivedSeasonReward = collectionModule.HasNotReceivedCardReward(CollectionType.SeasonCard),
					MinionRewardData = new CardBookUI.MinionRewardData
					{
						Name = key,
						HaveCardNameList = collectionData.CardNameList
							.FindAll(x => cardModule.GetCard(x) is not null),
						RewardImage = collectionData.CompleteProductImage,
						Rewards = collectionData.Rewards
					}
				}.Dispatch(null);
			}
			else
			{
				new CardBookUI.UpdateCollections
				{
					SortType = sortTypeDick[collectionType],
					DataList = scrollDataDic[collectionType],
					HasNotReceivedTeamReward = collectionModule.HasNotReceivedCardReward(CollectionType.TeamCard),
					HasNotReceivedMinionReward = collectionModule.HasNotReceivedCardReward(CollectionType.Minion),
					HasNotReceivedSeasonReward = collectionModule.HasNotReceivedCardReward(CollectionType.SeasonCard)
				}.Dispatch(null);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		[Handler]
		private void Handler(CardBookSortPopup.SortCardBook msg)
		{
			// Only the current tab's sort changes; the other tabs keep theirs.
			sortTypeDick[collectionType] = msg.SortType;

			Sort(collectionType, msg.SortType);

			// UpdateCollections is sent whatever the current tab is, with the freshly sorted
			// lists.
			new CardBookUI.UpdateCollections
			{
				SortType = sortTypeDick[collectionType],
				DataList = scrollDataDic[collectionType],
				HasNotReceivedTeamReward = collectionModule.HasNotReceivedCardReward(CollectionType.TeamCard),
				HasNotReceivedMinionReward = collectionModule.HasNotReceivedCardReward(CollectionType.Minion),
				HasNotReceivedSeasonReward = collectionModule.HasNotReceivedCardReward(CollectionType.SeasonCard)
			}.Dispatch(null);
		}

		private void Sort(CollectionType collectionType_, SortType sortType_)
		{
			foreach (var data in scrollDataDic[collectionType_])
			{
				var cardList = data.CardDataList;

				// Sorts each row's card list in place; the selector is the identity because the
				// list already holds card data.
				CardListHelper.SortCardList(cardList, sortType_, (cardData) => cardData, false);
			}
		}

		#region Click Callback

		[MethodImpl(MethodImplOptions.NoInlining)]
		[Handler]
		private void Handler(CollectionRewardItem.RequestReward msg)
		{
			var rpc = Melvezo.GameSystem.FindModule<RPCModule>();

			// The first callback runs on success, the second on failure, which only logs.
			rpc.Collection.ReceiveCardRewardAsync(msg.Name, result =>
			{
				var mailModule = Melvezo.GameSystem.FindModule<MailModule>();
				var rewardKey = "COLLECTION_REWARD";
				// Rewards are popped under the same key the modal receives, so the modal shows
				// exactly what this claim delivered.
				var rewardDataList = mailModule.PopRewards(rewardKey);

				var openMailReward = new ZenviRen.UI.Modal.ModalModule.OpenMailRewardCall
				{
					RewardKey = rewardKey,
					RewardDataList = rewardDataList
				};

				openMailReward.Dispatch(null);

				new CollectionsScrollItem.UpdateScrollItem
				{
					Name = msg.Name
				}.Dispatch(null);

				// The card book indicator is cleared only once no collection reward of any kind
				// remains unclaimed.
				if (!collectionModule.HasNotReceivedCardBookReward())
				{
					new ReddotMessage.UpdateIndicatorMessage
					{
						Type = IndicatorData.NewCardBook,
						IsIndicate = false
					}.Dispatch(null);
				}
			}, result =>
			{
				Trace.Error($"ReceiveRewardAsync is Failed: {result.msg}");
			});
		}
		#endregion
	}
}
