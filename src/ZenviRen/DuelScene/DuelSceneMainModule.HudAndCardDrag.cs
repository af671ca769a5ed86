/*
 * Drives the duel scene's HUD, battlefield and hand visibility, the duel entrance timeline, and
 * dragging a hand card onto a board slot. Show and hide calls pick the player or opponent board
 * from a flag, while hand visibility and several updates go out as dispatched messages. While a
 * card is dragged, CardSpriteDrag raycasts from the pointer each time and records the hovered slot
 * in selectedSlot. OnCardSpriteUp then reads that slot to build, validate and queue a use-card
 * action. The drag and release paths share duelStarted, the hand's input lock, selectedSlot and
 * the markFor refresh flags.
 */
using System;
using System.Linq;
using Melvezo;
using DG.Tweening;
using UnityEngine;
using EvtaRel;
using EvtaRel.Duel;
using EvtaRel.Duel.Action;
using ZenviRen.Data;
using ZenviRen.Cutscene;
using ZenviRen.UI;
using ZenviRen.Presentation;
using ZenviRen.Sound;
using IxmeZa;
using Sirenix.OdinInspector;
using UnityEngine.Serialization;

namespace ZenviRen.DuelScene
{
	using static ZenviRen.Data.DB;
	public partial class DuelSceneMainModule : Module
	{
		[SceneObject("Front UI Layer/HUD_MyPlayer/ShowLeaderInfoButton")]
		GameObject ShowMyLeaderInfoButton;
		[SceneObject("Back UI Layer/HUD_OpponentPlayer/ShowLeaderInfoButton")]
		GameObject ShowOppoLeaderInfoButton;
		/// <summary>
		/// Slot under the pointer during the latest drag, or null. It is written by CardSpriteDrag
		/// and read when the card is released; it is cleared after an action card is queued.
		/// </summary>
		Slot selectedSlot;

		/// <summary>
		/// Hides the chosen side's HUD board and also deactivates that side's leader info button.
		/// </summary>
		public void HideDirectHUD(bool isOpponent)
		{
			
			ZenviRen.UI.BattlefieldBoard tmppp = isOpponent ? OpponentPlayerHUD : MyPlayerHUD;
			tmppp.DirectHide();
			
			GameObject tmpObct = isOpponent ? ShowOppoLeaderInfoButton : ShowMyLeaderInfoButton;
			tmpObct.SetActive(false);
		}

		public void ShowLifeGauge(bool isOpponent)
		{
			var board = isOpponent ? OpponentPlayerHUD : MyPlayerHUD;
			board.ShowLifeGauge();
		}

		public void HideLifeGauge(bool isOpponent)
		{
			var board = isOpponent ? OpponentPlayerHUD : MyPlayerHUD;
			board.HideLifeGauge();
		}

		/// <summary>
		/// Hand visibility is requested through dispatched messages rather than direct calls into
		/// the hand modules.
		/// </summary>
		public void HideMyHand()
		{
			HideMyHand handMessage = new HideMyHand();
			handMessage.Dispatch(null);
		}
		
		public void ShowOpponentHand()
		{
			OpponentPlayerHandModule.ShowHandMessage handMessage = new OpponentPlayerHandModule.ShowHandMessage();
			handMessage.Dispatch(null);
		}
		
		public void HideOpponentHand()
		{
			OpponentPlayerHandModule.HideHandMessage handMessage = new OpponentPlayerHandModule.HideHandMessage();
			handMessage.Dispatch(null);
		}

		public void ShowBattlefield(CampaignDuelSceneParameter campaignParam)
		{
			// Null parameters and stage ids above 100001 call ShowSlots(false) and also show the
			// library and used zone. Ids below 100001 call ShowSlots(false) only. Exactly 100001
			// calls ShowSlots(true), also without the library.
			if( campaignParam != null && campaignParam.StageId <= 100001 )
			{
				if(campaignParam.StageId < 100001)
				{
					Battlefield.ShowSlots(false);					
				}
				else if(campaignParam.StageId == 100001)
				{
					Battlefield.ShowSlots(true);
				}
			}
			else
			{
				Battlefield.ShowSlots(false);
				Battlefield.ShowLibraryAndUsedZone();
			}
		}

		public void HideBattlefield(bool direct)
		{
			Battlefield.HideSlots();
			battlefield.HideLibraryAndUsedZone(direct);
		}

		public void ShowLibrary()
		{
			Battlefield.ShowLibraryAndUsedZone();
		}

		public void HideLibrary(bool direct)
		{
			Battlefield.HideLibraryAndUsedZone(direct);
		}

		public void HideDetailCard()
		{
			if (detailCardModule.IsOpen())
				detailCardModule.Close();
		}

		public void ShowResourceHud(bool isOpponent)
		{
			var board = isOpponent ? OpponentPlayerHUD : MyPlayerHUD;
			board.ShowResourceHud();
		}

		public void HideResourceHud(bool isOpponent, bool direct)
		{
			var board = isOpponent ? OpponentPlayerHUD : MyPlayerHUD;
			board.HideResourceHud(direct);
		}

		/// <summary>
		/// PVP types and RankingPVE hand startDuel to NewEntranceModule; if that module is not
		/// found, startDuel is never invoked. SpecialMission and the default case start at once.
		/// </summary>
		public void ShowDuelStartPresentation(Action startDuel)
		{
			switch (Duel.DuelType)
			{				
				case DuelParameter.DuelType.RankingPVP:
				case DuelParameter.DuelType.FriendPVP:
				case DuelParameter.DuelType.RandomPVP:
				case DuelParameter.DuelType.RankingPVE:
					NewEntranceModule parentModule = GameSystem.FindModule<NewEntranceModule>();
					if (parentModule != null)
					{
						parentModule.StartPresentation(startDuel);
					}
					break;

				case DuelParameter.DuelType.SpecialMission:
					PlaySlotEnterEffects();
					startDuel?.Invoke();
					break;

				case DuelParameter.DuelType.Challenge:
					// Challenge and Trial build the same timeline. Slot effects play at 0.8 s, the
					// god ray turns on at 3.6 s and the duel starts at 4.1 s, followed by the
					// leader appear duration.
					var challengeSequence = DOTween.Sequence();
					challengeSequence.AppendIntervalFix(0.8f);
					challengeSequence.AppendCallbackFix(() => 
					{ 
						PlaySlotEnterEffects(); 
					});
					challengeSequence.AppendIntervalFix(2.8f);
					challengeSequence.AppendCallbackFix(() => 
					{ 
						battlefield.EnableTableGodRay();
					});
					challengeSequence.AppendIntervalFix(0.5f);
					challengeSequence.AppendCallbackFix(() => 
					{ 
						startDuel?.Invoke(); 
					});
					challengeSequence.AppendIntervalFix(PresentationTimingConstants.LeaderAppearDuration);
					challengeSequence.AppendCallbackFix(() => 
					{ 
					});
					// The running sequence is kept in entranceSequence so the module holds a
					// reference to it.
					entranceSequence = challengeSequence;
					break;

				case DuelParameter.DuelType.Trial:
					var trialSequence = DOTween.Sequence();
					trialSequence.AppendIntervalFix(0.8f);
					trialSequence.AppendCallbackFix(() => 
					{ 
						PlaySlotEnterEffects(); 
					});
					trialSequence.AppendIntervalFix(2.8f);
					trialSequence.AppendCallbackFix(() => 
					{ 
						battlefield.EnableTableGodRay();
					});
					trialSequence.AppendIntervalFix(0.5f);
					trialSequence.AppendCallbackFix(() => 
					{ 
						startDuel?.Invoke(); 
					});
					trialSequence.AppendIntervalFix(PresentationTimingConstants.LeaderAppearDuration);
					trialSequence.AppendCallbackFix(() => 
					{ 
					});
					entranceSequence = trialSequence;
					break;

				default:
					startDuel?.Invoke();
					break;
			}
		}


		public void ShowRibbonMessage(string text, ZenviRen.UI.RibbonMessage.Type type = ZenviRen.UI.RibbonMessage.Type.RibbonB_1)
		{
			ZenviRen.UI.RibbonMessage.Show(text, type);
		}
		
		[Handler]
		void OnHandle(DuelSceneMainModule.AddActionMessage msg)
		{
			AddAction(msg.Action);
		}

		[Handler]
		void OnHandle(DuelSceneMainModule.SweepDoneMessage msg)
		{
			// When my sweep is done, any cards marked for discard are queued as one ReplaceCard
			// action; an empty discard list queues nothing.
			if (msg.PlayerNo == MyPlayerNo)
			{
				if (myPlayerHand.GetDiscardIDList().Any())
				{
					AddAction(new ReplaceCard(MyPlayerNo, myPlayerHand.GetDiscardIDList()));
				}
			}
			else
			{
				// Any other player's sweep means it is no longer my turn phase for the hand.
				myPlayerHand.IsMyTurnAndPhase = false;
			}
			
			// The detail card panel closes only on my own sweep; the opponent's sweep leaves it
			// open.
			detailCardModule.IsMyPlayerMyMainTurn = msg.PlayerNo == MyPlayerNo;
			
			if (detailCardModule.IsOpen() && msg.PlayerNo == MyPlayerNo)
			{
				detailCardModule.Close();
			}

			UpdateAllOutAttackBtnStatus updateMessage = new ZenviRen.Presentation.UpdateAllOutAttackBtnStatus();
			updateMessage.NeedUpdate = true;
			updateMessage.Dispatch(null);
		}

		[Handler]
		void OnHandle(DuelSceneMainModule.UpdateAfterUseCardMessage msg)
		{
			// Only my own card use sets the flags; the button and hand glow are refreshed later
			// rather than here.
			if (msg.PlayerNo == MyPlayerNo)
			{
				markForAttackButtonUpdate = true;
				markForHandGlowUpdate     = true;
			}
		}
		
		public void UpdateSkipTurnButton(PlayerNo playerNo)
		{
			if (playerNo == MyPlayerNo)
			{
				markForAttackButtonUpdate = true;
				markForHandGlowUpdate     = true;
			}
		}

		/// <summary>
		/// Marks the turn side, then plays the turn effect on the matching leader and HUD. The
		/// delayed calls are added to Holder.
		/// </summary>
		void PlayTurnSideEffect(PlayerNo playerNo)
		{
			SetTurnSide(playerNo);

			if (playerNo == MyPlayerNo)
			{
				battlefield.MyLeader.PlayTurnEffect();
				MyPlayerHUD.SetTurnEffect(true);
				
				BattlefieldRadarPresentationData data = PresentationDataRepository.Data.BattlefieldRadar;
				float delayTime = data.CardOutlineEffectDelay;
				
				Holder.Add(DOVirtualEx.DelayedCallFix(delayTime, () =>
				{
					
				}));
			}
			else
			{
				battlefield.OpponentLeader.PlayTurnEffect();
				OpponentPlayerHUD.SetTurnEffect(true);
			}
			
			var radarData = PresentationDataRepository.Data.BattlefieldRadar;
			Holder.Add(DOVirtualEx.DelayedCallFix(radarData.TurnSideEffectDelay, () =>
			{

			}));
		}
		
		[Handler]
		void OnHandle(SetInputBlockMessage msg)
		{
			inputBlock = msg.InputBlock;
		}


		[Handler]
		void OnHandle(DuelSceneMainModule.UpdateMoveRecommendationMessage msg)
		{
			Slot slot = Battlefield.GetSlot(msg.CardId);
			UpdateMoveRecommendation(slot);
		}
		

		
		/// <summary>
		/// Both queries fill their results into the query's out fields and return true after
		/// filling them.
		/// </summary>
		[Handler]
		bool OnQuery(DuelSceneMainModule.GetEffectRangeQuery query)
		{
			FindEffectRange(query.MainTarget, query.CardDesc.Name, query.CardDesc.CardId, out query.EffectRange, out query.NoEffectRange);
			return true;
		}

		[Handler]
		bool OnQuery(DuelSceneMainModule.GetValidSlotQuery query)
		{
			GetValidatedSlotList(query.CardID, out query.ValidSlots, out query.InvalidSlots);
			return true;
		}

		[Handler("CardSprite")]
		void OnCardSpriteDrag(MVUIInputModule.MVUIDrag msg)
		{
			CardSpriteDrag(msg.GameObject);
		}
		
		[Handler]
		void OnCardSpriteDrag(DragByDetail msg)
		{
			CardSpriteDrag(msg.GameObject);
		}
		
		/// <summary>
		/// Drags are ignored in observe mode, while input is locked, before the duel starts, or for
		/// missing, unavailable or discard-marked cards.
		/// </summary>
		void CardSpriteDrag(GameObject obj)
		{
			if (myPlayerHand.IsObserveMode)
				return;
			
			if (myPlayerHand.IsInputLocked() == true)
				return;
			
			if (duelStarted == false)
				return;			

			if (obj == null)
				return;
			
			// Any qualifying drag clears HasNoInputAfterActionCard.
			HasNoInputAfterActionCard = false;
			
			// obj에는 카드 스프라이트가 붙어있습니다. 부모를 갖고 있는 녀석이 핸드에 있는 카드 오브젝트입니다.
			HandCardBehaviour behaviour = obj.GetComponentInParent<HandCardBehaviour>();
			if (behaviour == null)
				return;
			
			HandCard card = myPlayerHand.GetCard(behaviour.CardId);
			if (card == null)
				return;
			if (!card.IsAvailable)
				return;
			
			if (card.IsMarkedDiscard)
				return;

			Ray ray = gameCamera.ScreenPointToRay(UnityEngine.Input.mousePosition);
			// Casts up to 100 units from the pointer. If several hits have "Slot" in their full
			// name, the last one in the array wins.
			RaycastHit[] hits = Physics.RaycastAll(ray, 100.0f);
			RaycastHit? hit = null;
			foreach (var hit1 in hits)
			{
				if (hit1.transform.GetFullName().Contains("Slot"))
				{
					hit = hit1;
				}
			}

			Slot s = null;
			if (hit != null)
			{
				var h = hit.Value;
				var hitTransform = h.transform;
				s = hitTransform.GetComponentInChildren<Slot>();
			}
			// markForSlotGlowUpdate is raised only when the hovered slot changes, but
			// UpdateSlotGlow runs on every drag event.
			if (s)
			{
				if (selectedSlot != s)
				{
					selectedSlot = s;
					markForSlotGlowUpdate = true;
				}
			}
			else
			{
				if (selectedSlot != null)
				{
					selectedSlot = null;
					markForSlotGlowUpdate = true;
				}
			}

			UpdateSlotGlow(card);
		}

		/// <summary>
		/// Early priority makes this release handler run ahead of later handlers for the same
		/// object.
		/// </summary>
		[Handler("CardSprite", HandlerPriority.Early)]
		void OnCardSpriteUp(MVUIInputModule.MVUIUp msg)
		{
			if (!duelStarted)
				return;			
			
			if (myPlayerHand.IsInputLocked())
				return;

			// Releases are ignored while the detail card is open or in move or use mode.
			if (detailCardModule.IsOpen() || detailCardModule.IsMoveMode() || detailCardModule.IsUseMode())
				return;
			
			if (msg.GameObject == null)
				return;

			// obj에는 카드 스프라이트가 붙어있습니다. 부모를 갖고 있는 녀석이 핸드에 있는 카드 오브젝트입니다.
			HandCardBehaviour behaviour = msg.GameObject.GetComponentInParent<HandCardBehaviour>();
			HandCard card = myPlayerHand.GetCard(behaviour.CardId);

			if (card == null)
			{
				Trace.Error("해당 핸드카드는 존재하지 않습니다: " + msg.GameObject.transform.GetFullName());
				return;
			}
			// An unavailable card only matters when the Voice feature is enabled. If it sits above
			// the hand and its cost exceeds my shard count, my leader speaks an
			// insufficient-shards line for 2.5 s; otherwise nothing happens.
			if (!card.IsAvailable)
			{
				bool isOpenMuteSystem = (Melvezo.FeatureMatrix.Get("Voice") == FeatureOption.Enable);
				if( !isOpenMuteSystem )
					return;
				
				if(myPlayerHand.IsAboveHand(card.CardId))
				{
					//불충분한 파편
					var myPlayer = Duel.GetPlayer(Duel.MyPlayerNo);
					var cardCost = myPlayer.GetCardCost(card.CardCost);
					if (cardCost > myPlayer.ResourceCount)
					{
						Leader.LeaderNormalSpeech speech = new Leader.LeaderNormalSpeech();
						speech.SpeechType = Leader.SpeechType.InsufficientShards;
						speech.Duration = 2.5f;
						speech.BubbleType = ZenviRen.Cutscene.SpeechBubbleType.Talk;
						speech.SpeechTarget = Leader.SpeechTarget.My;
						speech.LeaderName = Duel.GetLeader(Duel.MyPlayerNo).Name;
						speech.Dispatch();
					}
				}
				return;
			}
			
			// Glow is cleared and the put-down sound plays before the slot check, so a release
			// over empty space still makes the sound.
			DisableSlotGlow();
			markForSlotGlowUpdate = true;
			SoundModule.PlaySoundGroup("Bf_Card_PutDown");

			if (selectedSlot == null)
				return;

			if (!myPlayerHand.IsAvailable(card.CardId))
				return;

			// An action rejected by duelModule returns quietly, leaving the card sprite active in
			// the hand.
			var action = CreateUseCardAction(card, selectedSlot);
			
			// 잘못된 액션이라면 리턴합니다.
			if (!duelModule.IsValidAction(action))
				return;

			// A valid action is queued and announced through UseCard before the dragged sprite is
			// deactivated.
			AddAction(action);
			
			var use = new UseCard();
			use.CardID = card.CardId;
			use.Dispatch();
			
			msg.GameObject.SetActive(false);

			// An action card is flagged as being used and selectedSlot is cleared. Any other
			// action instead locks input through a dispatched InputLock message.
			if( (action as DuelActionUseActionCard) != null )
			{
				card.IsBeingUsed = true;
				selectedSlot = null;
			}
			else
			{
				//입력 락 거는 부분
				InputLock inputLockMsg = new InputLock();
				inputLockMsg.Value = true;
				inputLockMsg.Dispatch();
			}
		}


		[Handler("ShowLeaderInfo")]
		void OnHandleMyLeaderInfo(MVUIInputModule.MVUIClick msg)
		{
			// The popup is refused while input is blocked or when the duel carries
			// DisableLeaderInfo.
			if( inputBlock )
				return;
			
			if( Duel.HasFlag(DuelFlag.DisableLeaderInfo) )
				return;

			// The dice flag defaults to true; only special missions take it from the mission's
			// OpponentLeaderSkillUsable setting.
			bool isDiceUsable = true;
			if(this.DuelSceneParameter is SpecialMissionDuelSceneParameter )
				isDiceUsable = (this.DuelSceneParameter as SpecialMissionDuelSceneParameter).MissionData.OpponentLeaderSkillUsable;
						
			leaderInfoPopup.Show
			(
				this.Battlefield.MyLeader.Name,
				this.DuelSceneParameter.MyName,
				this.Battlefield.MyLeader.Desc,
				this.Battlefield.OpponentLeader.Name,
				this.DuelSceneParameter.OpponentName,
				this.Battlefield.OpponentLeader.Desc,
				isDiceUsable
			);
		}
		
		[Handler("LeaderInfoPopup/Close")]
		void OnHandleCloseLeaderInfo(MVUIInputModule.MVUIClick msg)
		{
			leaderInfoPopup.Close();
		}

		/// <summary>
		/// Entering the SlotDontCare state does nothing on BeginState.
		/// </summary>
		[FSM]
		void SlotDontCare(BeginState e)
		{
		}
	}
	
}
