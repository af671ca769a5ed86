using System.Collections.Generic;
using System.Linq;
using ZenviRen.Data;
using ZenviRen.Protocol;
using static ZenviRen.Protocol.SilvervineRPC;
using EvtaRel;
using Melvezo;
using MVTCG.Network;

namespace ZenviRen
{
	using static ZenviRen.Data.DB;
	internal class CardModule : Module
	{
		#region Message

		public class AddSortedCardsCall : MessageBase
		{
			public AddSortedCardsCall(List<string> cardNames, int count = 1, System.Action successAction = null, System.Action failedAction = null)
			{
				this.CardNames = cardNames;
				this.Count = count;
				this.SuccessAction = successAction ?? (() => { });
				this.FailedAction = failedAction ?? (() => { });
			}

			public List<string> CardNames { get; private set; }
			public int Count { get; private set; }
			public System.Action SuccessAction { get; private set; }
			public System.Action FailedAction { get; private set; }
		}

		public class AddCompletedLeader : MessageBase
		{
		}

		/// <summary>
		/// 얻을 수 있는 스테이지의 Id 리스트를 구한다.
		/// </summary>
		public class GetAcquirableStageIdList : QueryBase
		{
			public string CardName;
			[QueryReply] public List<int> AcquirableStageIdList;
		}

		public class UpdateCardList : MessageBase { }

		public class GetCardLevel : QueryBase
		{
			public string CardName;
			[QueryReply] public int Level = 1;
		}
		//유저가 신규 수령한 카드 00.403
		public class GetNewCard : QueryBase
		{
			public string CardName; //카드 이름
		}
		#endregion Message

		[Injection] private ServerDataModule serverData;

		public List<string> RemoveNewCards = new List<string>();
		public IEnumerable<CardRow> GetAllCards()
		{
			return serverData.User.Card.ReadAll();
		}

		public CardRow GetCard(CardName cardName)
		{
			return serverData.User.Card.ReadByKey(cardName);
		}

		public CardRow GetCard(string cardName)
		{
			return GetCard(cardName.FromRawValue<CardName>());
		}

		public IEnumerable<SeenCardRow> GetAllSeenCards()
		{
			return serverData.User.SeenCard.ReadAll();
		}

		public SeenCardRow GetSeenCard(CardName cardName)
		{
			return serverData.User.SeenCard.ReadByKey(cardName);
		}

		public SeenCardRow GetSeenCard(string cardName)
		{
			return GetSeenCard(cardName.FromRawValue<CardName>());
		}

		public bool IsNewCard(CardRow card)
		{
			return ((card.extra == 0) && (card.firstCreatedAt == card.lastUpdatedAt));
		}

		public bool IsNewCard(string cardName)
		{
			var card = GetCard(cardName);
			if (card != null)
			{
				return card.extra == 0 && (card.firstCreatedAt == card.lastUpdatedAt); ;
			}
			return false;
		}
		public void LevelUp(string cardName, System.Action<int> success, System.Action fail)
		{
			GameSystem.FindModule<RPCModule>().Card.LevelUpAsync(cardName.FromRawValue<CardName>(),
				result =>
				{
					int reward_exp = result.rewardExp;

					success(reward_exp);
				},
				result =>
				{
					fail();
					Trace.Error("LevelUpAsync is Failed:" + result.msg);
				});
		}

		public void GrindCard(CardName cardName, System.Action success)
		{
			GameSystem.FindModule<RPCModule>().Card.GrindAsync(cardName,
				result =>
				{
					success();
				},
				result =>
				{
					Trace.Error("GrindAsync is Failed:" + result.msg);
				});
		}

		public void AddSeenCard(List<string> cardNames, System.Action success = null)
		{
			if (this.serverData.User == null)
			{
				return;
			}

			var noSeenCards = cardNames
			.Distinct()
			.Select(x => x.FromRawValue<CardName>())
			.ToList()
			.Where(x => (this.serverData.User.Card.ReadByKey(x) == null) && (this.serverData.User.SeenCard.ReadByKey(x) == null))
			.ToList();

			if (noSeenCards.Any() == false)
			{
				return;
			}

			GameSystem.FindModule<RPCModule>().Card.AddSeenAsync(noSeenCards,
				result =>
				{
					success?.Invoke();
				},
				result =>
				{
					Trace.Error("AddSeenAsync is Failed:" + result.msg);
				});
		}

		#region Handler

		[Handler]

		private void Handler(AddSortedCardsCall msg)
		{
			List<CardName> cardNames = new List<CardName>();

			foreach (string cardName in msg.CardNames)
			{
				cardNames.Add(cardName.FromRawValue<CardName>());
			}

			GameSystem.FindModule<RPCModule>().TestingCard.AddManyAsync(cardNames, msg.Count, success =>
			{
				msg.SuccessAction();
				new UpdateCardList().Dispatch();
			}, fail =>
			{
				msg.FailedAction();
				Trace.Error("AddManyAsync is Failed:" + fail.msg);
			});
		}

		[Handler]

		private void Handler(AddCompletedLeader msg)
		{
			GameSystem.FindModule<RPCModule>().Testing.AddAllLeaderAsync(result =>
			{
				new UpdateCardList().Dispatch();
			},
			(ZenviRen.Protocol.LogicError result) =>
			{
				Melvezo.Trace.Error("AddAllLeaderAsync is Failed:" + result.msg);
			});
		}

		/// <summary>
		/// 현재 보유한 카드를 얻을 수 있는 스테이지 리스트 (Stage Rocket).
		/// </summary>
		[Handler]

		private bool Handler(GetAcquirableStageIdList query)
		{
			if (query.CardName.IsNullOrEmpty())
			{
				return false;
			}

			string cardName = query.CardName;
			Dictionary<int, StageDataBase> acquirableStageDataTable = new Dictionary<int, StageDataBase>();
			System.Func<string, string, bool> isCardRewardExist = (string rewardName, string rewardCardName) =>
			{
				if (rewardName.IsNullOrEmpty())
				{
					return false;
				}

				var rewardData = RewardDataRepository.GetRewardData(rewardName);
				if (rewardData == null)
				{
					return false;
				}

				if ((rewardData.IsBasicRewardCard1() && (rewardData.BasicRewardName1 == rewardCardName)) ||
					(rewardData.IsBasicRewardCard2() && (rewardData.BasicRewardName2 == rewardCardName)))
				{
					return true;
				}
				else if (rewardData.IsRewardCard1() && (rewardData.RewardName1 == rewardCardName))
				{
					return true;
				}
				else if (rewardData.IsRewardCard2() && (rewardData.RewardName2 == rewardCardName))
				{
					return true;
				}

				return false;
			};

			System.Action<StageDataBase[]> collectAcquirableStages = (StageDataBase[] stageDataArray) =>
			{
				UnlockMessage.IsAvailableProgressQuery progressQuery = new UnlockMessage.IsAvailableProgressQuery();
				progressQuery.IsShowMessage = false;

				foreach (var stageData in stageDataArray)
				{
					// stage가 클리어 상태 해금 상태가 아니면 skip
					if (stageData is CampaignStageData)
					{
						if (CampaignStageDataManager.GetStageClearStateFromUserDocument(stageData.ID) == StageState.NotCleared)
						{
							continue;
						}
					}
					else if (stageData is SpecialMissionData)
					{
						//작전 : 100% 클리어 상태 확인
						if (SpecialMissionDataManager.GetStageClearStateFromUserDocument(stageData.ID) == StageState.NotCleared)
						{
							continue;
						}

						int chapter_number = SpecialMissionDataManager.GetChapterNumberByID(stageData.ID);
						if (SpecialMissionDataManager.GetStageDifficultyByID(stageData.ID) == StageDifficulty.Hard)
						{
							progressQuery.Progress = string.Format("SpecialMissionHard{0}", chapter_number);
							if (progressQuery.Query() == true && progressQuery.IsAvailable == false)
							{
								continue;
							}
						}
					}

					if (isCardRewardExist(stageData.RepeatWinReward, cardName) == true)
					{
						acquirableStageDataTable.Add(stageData.ID, stageData);
					}
				}
			};

			collectAcquirableStages(CampaignStageDataManager.stageDataTable.Values.Cast<StageDataBase>().ToArray());
			collectAcquirableStages(SpecialMissionDataManager.MissionDataTable.Values.Cast<StageDataBase>().ToArray());

			if (acquirableStageDataTable.Count > 0)
			{
				query.AcquirableStageIdList = acquirableStageDataTable.Keys.OrderBy((int x) => x).ToList();
			}
			else
			{
				query.AcquirableStageIdList = new List<int>();
			}

			return true;
		}

		[Handler]

		private bool Handler(GetCardLevel msg)
		{
			CardRow card = GetCard(msg.CardName);

			if (card != null)
			{
				msg.Level = card.level;
			}
			return true; 
		}

		[Handler]

		private bool Handler(GetNewCard msg)
		{
			return IsNewCard(msg.CardName);
		}
		#endregion Handler
	}
}
