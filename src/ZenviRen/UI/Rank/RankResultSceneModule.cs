/*
 * Builds the ranked-match result screen after a duel and handles the buttons on it. On
 * registration it looks up the ranking, ranking-arena and play-reward modules. It then takes the
 * starting tier from the player's own room record and the ending tier from the last season data.
 * It sends either the ranking-arena result or the normal ranked result, then the shared result
 * message, and starts the reward presentation. A tier change opens a promotion or demotion popup,
 * which waits behind a level-up popup when one is due.
 */
using System.Collections.Generic;
using System.Linq;
using ZenviRen.Data;
using ZenviRen.DuelScene;
using ZenviRen.Protocol;
using ZenviRen.UI.DuelResult;
using ZenviRen.UI.Modal;
using static ZenviRen.UI.Modal.ModalModule;
using static ZenviRen.UI.PVP.ResultView;
using EvtaRel;
using Melvezo;
using IxmeZa;
using Sirenix.OdinInspector;
using UnityEngine;
using CompetitiveArenaData = ZenviRen.Data.CompetitiveArenaData;
using PVPTierData = ZenviRen.Data.PVPTierData;

namespace ZenviRen.UI.Rank
{
	public class RankResultSceneModule : Module
	{
		/// <summary>
		/// These three modules are looked up in OnRegistered, so they are unset until the module is
		/// registered.
		/// </summary>
		private RankingManagerModule pvpManager;
		private RankingArenaModule rankingArenaModule;
		private PlayRewardModule playReward = null;

		private bool isWin;
		/// <summary>
		/// Used only together with isWin and the starting tier's streak bonus to flag a win streak.
		/// </summary>
		private bool lastWin;
		/// <summary>
		/// Stops a second Initiate call while one is pending; the Initiate callback clears it
		/// again.
		/// </summary>
		private bool isStartRanking;
		private PlayerNo myPlayerNo;
		
		private PVPDuelSceneParameter dsParam;
		private System.TimeSpan elapsedTime;
		private List<IEnumerable<MailRewardData>> rewards;
		private ShowResultView pvpData;

		/// <summary>
		/// The destination tier from the last season data, set in InitializeRankResultUI and read
		/// later by ToNormalArena and by the rating check in TierChange.
		/// </summary>
		private PVPTierData toTier;
		/// <summary>
		/// Set by ToRankinArena or ToNormalArena before the shared Initialize message is sent; it
		/// also picks the history entry when the reward view exits.
		/// </summary>
		private bool isRankingArena = false;

		/// <summary>
		/// Only stores the duel outcome; no module lookups or UI messages happen until
		/// OnRegistered.
		/// </summary>
		public RankResultSceneModule(bool isWin, bool lastWin, PlayerNo myPlayerNo, PVPDuelSceneParameter dsParam, System.TimeSpan elapsedTime, List<IEnumerable<MailRewardData>> rewards, ShowResultView pvpData)
		{
			this.isWin = isWin;
			this.lastWin = lastWin;
			this.myPlayerNo = myPlayerNo;
			this.dsParam = dsParam;
			this.elapsedTime = elapsedTime;
			this.rewards = rewards;
			this.pvpData = pvpData;
		}

		public override void OnRegistered()
		{
			pvpManager = GameSystem.FindModule<RankingManagerModule>();
			rankingArenaModule = GameSystem.FindModule<RankingArenaModule>();
			playReward = GameSystem.FindModule<PlayRewardModule>();

			// Needs all three modules found above, so the lookups must come first.
			InitializeRankResultUI();
		}
		
		[Handler]
		private void Handler(RankResultUI.GoToMenu msg)
		{
			// Both navigation handlers ignore the button when the player is at the last tier and
			// IsRunningSeason(false) reports no running season.
			if(rankingArenaModule.IsLastTier() == true && rankingArenaModule.IsRunningSeason(false) == false)
				return;

			new MVStateModule.SwitchToState(MVStateModule.State.RankStandby).Dispatch();
		}
		
		[Handler]
		private void Handler(RankResultUI.PlayNextDuel msg)
		{
			if(rankingArenaModule.IsLastTier() == true && rankingArenaModule.IsRunningSeason(false) == false)
				return;

			// The flag is set after Initiate returns, so further presses are dropped until the
			// callback resets it.
			if (isStartRanking == false)
			{
				void Callback()
				{
					isStartRanking = false;
				}

				pvpManager.Initiate(Callback);
				isStartRanking = true;
			}
		}

		[Handler]
		private void Handler(PlayRewardModule.ExitPlayReward msg)
		{
			// Both branches push a history entry whose back action returns to RankStandby; only
			// the entry name and its localization key differ.
			if (isRankingArena == true)
			{
				var pushHistory = new UIHistoryModule.PushHistory();
				pushHistory.Name = "RankingArena";
				pushHistory.NameKey = "Text/UIHistory/UIHistoryData/Name/RankingArena";
				pushHistory.OnBack = () => { new MVStateModule.SwitchToState(MVStateModule.State.RankStandby).Dispatch(); };
				pushHistory.Dispatch();
			}
			else
			{
				var pushHistory = new UIHistoryModule.PushHistory();
				pushHistory.Name = "Rank";
				pushHistory.NameKey = "Text/UIHistory/UIHistoryData/Name/Rank";
			
				pushHistory.OnBack = () => { new MVStateModule.SwitchToState(MVStateModule.State.RankStandby).Dispatch(); };
				pushHistory.Dispatch();
			}
		}

		[Handler]
		private void Handler(RankResultUI.ShowHistory msg)
		{
			// When no history view data was passed in, the button does nothing.
			pvpData?.Dispatch();
		}

		private void InitializeRankResultUI()
		{
			// 내가 1p면 상대방의 정보는 2p가 된다.
			PVPUserInfo MyUserInfo = (myPlayerNo == PlayerNo.Player1) ? dsParam.RoomInfo.playerA : dsParam.RoomInfo.playerB;
			PVPUserInfo oppoUserInfo = (myPlayerNo != PlayerNo.Player2) ? dsParam.RoomInfo.playerB : dsParam.RoomInfo.playerA;

			string opponentName = oppoUserInfo.userName;
			string myLeader = MyUserInfo.deckInfo.LeaderCard;
			var opponentDeckInfo = oppoUserInfo.deckInfo;
			string myName = MyUserInfo.userName;
			
			// Supplies the destination tier and the score shown in the normal result.
			var pvpSeasonData = pvpManager.GetLastSeasonData();

			toTier = DB.PVPTierDataRepository.Find(pvpSeasonData.tier);

			int tierScore = 0;
			int tierIndex = 0;
			
			PVPTierData fromPvpTierData = null;

			// With no record, tierIndex and tierScore stay 0 and fromPvpTierData stays null.
			var record = MyUserInfo.record;
			if (record != null)
			{
				fromPvpTierData = DB.PVPTierDataRepository.Find(record.tier);
				// A tier missing from the normal tier table is looked up in the competitive arena
				// table; fromPvpTierData then stays null, which ToRankinArena reads as "already in
				// the arena".
				if (fromPvpTierData == null)
				{
					var competitiveData = DB.CompetitiveArenaDataRepository.Find(record.tier);
					tierIndex = competitiveData.Index;
				}
				else
				{
					tierIndex = fromPvpTierData.Index;
				}

				tierScore = record.tierScore;
			}

			// Exactly one of these sets isRankingArena, which the Initialize message below relies
			// on.
			if (rankingArenaModule.IsLastTier() == true)
			{
				ToRankinArena(fromPvpTierData, tierScore, tierIndex);
			}
			else
			{
				ToNormalArena(fromPvpTierData, tierIndex, myName, opponentName, opponentDeckInfo, pvpSeasonData.tierScore);
			}

			var initialize = new RankResultUI.Initialize()
			{
				IsWin = isWin,
				MyLeader = myLeader,
				ToTier = toTier,
				IsRankingArena = isRankingArena,
			};
			initialize.Dispatch();

			
			playReward.Initialize(rewards);
			playReward.PlayPresentation();
			
			VoiceHelper.PlayVoice(myLeader, isWin ? VoiceHelper.VoiceType.BattleWait : VoiceHelper.VoiceType.DefeatWin, 0, 0f);
		}
		
		private void TierChange(bool isTierUp, string tier, string displayToTier, CongratulationsPopup.CongraturationType type)
		{
			void OpenRatingMessage() 
			{
				var mdl = GameSystem.FindModule<PlayerPrefsModule>();
				// The rating prompt appears only when the destination normal tier has index 1 and
				// the "rating_complete" preference is still empty.
				if (mdl != null && mdl.PlayerPrefsReady() == true && toTier.Index == 1)
				{
					var ratingComplete = mdl.GetString("rating_complete", string.Empty);
					if (ratingComplete.IsNullOrEmpty() == true) 
					{
						new OpenRatingMessage().Dispatch();
					}
				}
			}

			var key = "RANKING_PVP_PROMOTE_REWARD";

				var mdlMail = GameSystem.FindModule<MailModule>();
				// Promotion rewards for the target tier are popped on both promotion and demotion,
				// but only the promotion path uses them.
				var promoteRewards = mdlMail.PopPromoteRewards(key, tier);
				
				System.Action onClickClose;

				if (isTierUp == true)
				{
					System.Action confirmAction = null;
					// The congratulations popup gets a reward button only when at least one
					// promotion reward exists.
					if (promoteRewards.Any()) 
					{
						confirmAction = () =>
						{
							var message = new OpenMailRewardCall();
							message.RewardKey = key;
							message.RewardDataList = promoteRewards;
							message.Dispatch();
						};
					}

					onClickClose = () =>
					{
						var message = new OpenCongraturationsPopup();
						message.OnClickReward = confirmAction;
						message.Type = type;
						message.Tier = displayToTier;
						message.Dispatch();
					};

					OpenRatingMessage();
				}
				else
				{
					onClickClose = () =>
					{
						var message = new OpenDialogueMessage();
						// On demotion, the localized text is formatted with the displayed tier
						// name.
						message.Description = string.Format(KoreanFormatter.CurrentInfo, DB.LocalizationDataRepository.TranslateText("Text/PromotePopup/2") , displayToTier);
						message.ConfirmText = DB.LocalizationDataRepository.TranslateText("Text/Button/Confirm");
						message.Dispatch();
					};
				}

				// When a level-up is pending, the tier popup opens after the level-up popup
				// closes; otherwise it opens at once.
				if (new IsLevelUp().Query() == true)
				{
					var message = new LevelUpPopupMessage();
					message.OnClickClose = onClickClose;
					message.Dispatch();
				}
				else
				{
					onClickClose();
				}
				
		}

		private void ToRankinArena(PVPTierData fromNormalTier, int fromScore, int fromTierIndex)
		{
			void Callback(SeasonRecordRow record, RankingArena_ReadRanking.Ret rank)
			{
				var toCompetitiveData = DB.CompetitiveArenaDataRepository.Find(record.tier);
				// A missing ranking entry is shown as rank 0.
				var rankValue = rank.myInfo == null ? 0 : rank.myInfo.rank;
				if (fromNormalTier != null)
				{
					// Coming from a normal tier, the previous score is reset so the variation
					// equals the full arena score; for example, a tierScore of 120 shows a
					// variation of +120.
					fromScore = 0;
				}

				var initializeMessage = new RankingArenaResultUI.Initialize()
				{
					Rank = rankValue,
					TierIcon = toCompetitiveData.Icon,
					Exp = record.tierScore,
					ExpMax = toCompetitiveData.RangeMax,
					Score = record.tierScore,
					ScoreVariation = record.tierScore - fromScore,
				};
				
				initializeMessage.Dispatch();

				// A higher competitive index counts as a promotion, a lower one as a demotion, and
				// an equal index shows no popup.
				if (fromTierIndex != toCompetitiveData.Index)
				{
					TierChange(fromTierIndex < toCompetitiveData.Index, toCompetitiveData.Name, toCompetitiveData.DisplayName, CongratulationsPopup.CongraturationType.Medal);
				}
			}

			void CallbackToNormal(SeasonRecordRow record)
			{
				CompetitiveArenaData toCompetitiveData;
				int toScore = 0;

				// The returned record's tier is used only when the player was already in the
				// arena; otherwise the first competitive entry is shown with score 100 and a
				// variation of +100.
				if (record != null && fromNormalTier == null)
				{
					toCompetitiveData = DB.CompetitiveArenaDataRepository.Find(record.tier);
					toScore = record.tierScore;
				}
				else
				{
					toCompetitiveData = DB.CompetitiveArenaDataRepository.GetAllValues().First();
					toScore = 100;
					fromScore = 0;
				}

				var initializeMessage = new RankingArenaResultUI.Initialize()
				{
					Rank = 0,
					TierIcon = toCompetitiveData.Icon,
					Exp = toScore,
					ExpMax = toCompetitiveData.RangeMax,
					Score = toScore,
					ScoreVariation = toScore - fromScore,
				};
				
				initializeMessage.Dispatch();

				if (fromTierIndex != toCompetitiveData.Index)
				{
					TierChange(fromTierIndex < toCompetitiveData.Index, toCompetitiveData.Name, toCompetitiveData.DisplayName, CongratulationsPopup.CongraturationType.Medal);
				}
			}

			// Set before the request because the callbacks may run later, after the shared
			// Initialize message has already read the flag.
			isRankingArena = true;

			rankingArenaModule.InitRankingArenaResult(Callback, CallbackToNormal);
		}

		private void ToNormalArena(PVPTierData fromNormalTier, int fromTierIndex, string myName, string opponentName, DeckInfo opponentDeckInfo, int tierScore)
		{
			isRankingArena = false;

			bool isStreak = false;
			if (fromNormalTier != null)
			{
				// A win streak is flagged only when the starting tier grants a streak bonus and
				// both this duel and the previous one were wins.
				isStreak = fromNormalTier.StreakBonus > 0;
			}

			var msg = new RankPVPResultUI.Initialize();
			msg.IsWinStreak = isWin && lastWin && isStreak;
			msg.MyName = myName;
			msg.OpponentName = opponentName;
			msg.OpponentDeckInfo = opponentDeckInfo;
			msg.PlayTime = elapsedTime;
			msg.ToScore = tierScore;
			msg.ToTier = toTier;

			msg.Dispatch();
			
			// The displayed tier is the index plus one, so index 0 shows "1"; a lower starting
			// index means promotion.
			if (fromTierIndex != toTier.Index)
			{
				bool fromLowTier = fromTierIndex < toTier.Index;

				TierChange(fromLowTier, toTier.Name, (toTier.Index + 1).ToString(), CongratulationsPopup.CongraturationType.Text);
			}
		}
	}
}
