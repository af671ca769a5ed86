/*
 * Turns mouse and touch input on the duel battlefield into duel actions and highlight feedback
 * through a slot state machine with Default, Pushed and Drag states. A press on a slot records the
 * start slot and enters Pushed. A click there either applies the card mode pending in
 * detailCardModule (use or move) or opens the card detail popup. A begin-drag or assist-hold
 * enters Drag, where enter and exit events track the end slot and release queues a move. While in
 * Default, the per-frame update shows target glows for a card in use mode and fires non-targeting
 * and discard actions at once. The file also handles the end-turn button and schedules the
 * row-by-row battlefield sweep.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using Melvezo;
using EvtaRel;
using EvtaRel.Data;
using EvtaRel.Duel;
using EvtaRel.Duel.Action;
using ZenviRen.Presentation;
using ZenviRen.UI;
using ZenviRen.Sound;
using static ZenviRen.Data.DB;
using MVUIMessage = ZenviRen.UI.MVUIMessage;
using System.Linq;

namespace ZenviRen.DuelScene
{
	//----------------------------------------------------------------
	//	Front UI Layer Module
	//----------------------------------------------------------------
	public partial class DuelSceneMainModule : Module
	{
		[SceneObject("Front UI Layer/EndTurnButton")]
		EndTurnButton endTurnBtn;
		MousePointer mousePointer;
		Slot charMoveStartSlot;
		Slot charMoveEndSlot;
		/// <summary>
		/// Maps a slot to the damage value shown as a recommendation on it; it is only read here,
		/// and a green slot with no entry shows NoRecommendation.
		/// </summary>
		readonly Dictionary<Slot, int> recommendMatching = new Dictionary<Slot, int>();

		[FSM]
		void Default(Updating e)
		{
			// A left click whose ray hits no collider within the camera's far clip plane counts as
			// a click on empty space and cancels any pending card mode and drag selection.
			if (Input.GetMouseButtonDown(0))
			{
				Ray ray = gameCamera.ScreenPointToRay(Input.mousePosition);
				if (!Physics.Raycast(ray, gameCamera.farClipPlane))
				{
					ResetCharacterGlow();
					DisableSlotGlow();
					DisableGradientAll();
					detailCardModule.ResetMode();
					charMoveEndSlot = null;
					charMoveStartSlot = null;
				}
			}

			// This runs every frame while a usable hand card is in use mode, so the glows are
			// rebuilt continuously rather than once.
			if (detailCardModule.IsUseMode() && myPlayerHand.IsAvailable(detailCardModule.GetCardId()))
			{
				int cardId = detailCardModule.GetCardId();
				if (duelModule.IsNonTargetingEventCardUsable(MyPlayerNo, cardId))
				{
					HandCard targetingCard = myPlayerHand.GetCard(detailCardModule.GetCardId());
					IDuelAction action = CreateUseNonTargettingAction(targetingCard);
					// ResetMode must come before queueing; otherwise the next frame would take
					// this branch again and queue the same card a second time.
					detailCardModule.ResetMode();

					AddAction(action);
				}
				else
				{
					GetValidatedSlotList(cardId, out List<Slot> greenSlots, out List<Slot> redSlots);
					var cardType = detailCardModule.GetCardType();
					// For event and range character cards, red slots get the recruit-specific
					// state, flagged by whether the slot holds a character the local player owns;
					// other card types show plain CanNotTarget.
					bool isAction = cardType == CardType.EventCard || cardType == CardType.RangeCharacterCard;

					foreach (Slot slot in greenSlots)
					{
						slot.SetGlowState(Slot.GlowState.MoveTarget);

						if (!recommendMatching.ContainsKey(slot))
						{
							slot.SetRecommendationState(Slot.RecommendationState.NoRecommendation);
							continue;
						}
						slot.SetRecommendationState(Slot.RecommendationState.RecommendMatching);
						slot.SetRecomendDamage(recommendMatching[slot]);
					}

					foreach (Slot slot in redSlots)
					{
						if (isAction)
						{
							bool isAppeared = slot.Character && slot.Character.Card.Owner == MyPlayerNo;
							slot.SetCannotTargetWhenRecruit(isAppeared);
						}
						else
							slot.SetGlowState(Slot.GlowState.CanNotTarget);
					}
				}
			}
			else if (detailCardModule.IsMoveMode())
			{
				SetMovableSlotGlow(detailCardModule.GetCardId());


				Slot slot = Battlefield.GetSlot(detailCardModule.GetCardId());
				SetGradientAll(slot);
			}
			else if (detailCardModule.IsDiscardMode())
			{
				// Discard mode replaces just the one selected card id and resets the mode, so it
				// fires once.
				var replaceAction = new ReplaceCard(MyPlayerNo, new List<int> { detailCardModule.GetCardId() });
				AddAction(replaceAction, false);
				detailCardModule.ResetMode();
			}
		}

		[FSM, Handler("Slot")]
		void Default(BeginState e)
		{
			// Entering Default clears both drag endpoints, every highlight and the pointer, so a
			// cancelled drag leaves no stale glow.
			charMoveStartSlot = null;
			charMoveEndSlot = null;
			ResetCharacterGlow();

			DisableSlotGlow();
			DisableGradientAll();
			if (mousePointer)
			{
				mousePointer.SetActive(false);
			}
		}

		[FSM, Handler("Slot")]
		void Default(MVUIInputModule.MVUIDown msg)
		{
			// While input is blocked, a press is ignored and the state stays Default.
			if (inputBlock)
				return;

			HasNoInputAfterActionCard = false;
			// The hit object is either the slot or a character standing in it; falling back to the
			// character's Slot resolves both to the same slot, as the other handlers do.
			Slot slot = msg.GameObject.GetComponent<Slot>();
			if (slot == null)
				slot = msg.GameObject.GetComponent<Character>().Slot;

			// Only an occupied slot becomes a drag start, but pressing an empty slot still enters
			// Pushed so a click can target it.
			if (slot.Character != null)
			{
				charMoveStartSlot = slot;
			}

			slotEventFSM.SwitchTo(SlotEventState.Pushed);
		}

		[FSM, Handler("Slot")]
		void Pushed(MVUIInputModule.MVUIClick msg)
		{
			if (duelModule == null) return;
			if (isFinished) return;

			Slot slot = msg.GameObject.GetComponent<Slot>();
			if (slot == null) slot = msg.GameObject.GetComponent<Character>().Slot;

			ResetCharacterGlow();
			DisableSlotGlow();
			DisableGradientAll();
            
			// The debug removal mode takes priority over card modes and is cleared after one
			// removal.
			if (isRemoveMode)
			{
				var action = new DuelActionRemoveCharacterDebug(MyPlayerNo, slot.SlotEnum, true);
				AddAction(action);
				isRemoveMode = false;
			}
			else if (detailCardModule.IsUseMode() && myPlayerHand.IsAvailable(detailCardModule.GetCardId()))
			{
				// targeting card
				HandCard targetingCard = myPlayerHand.GetCard(detailCardModule.GetCardId());
				// The mode is reset even when validation fails, so an invalid target cancels the
				// card use instead of waiting for another click.
				IDuelAction action = CreateUseCardAction(targetingCard, slot);
				detailCardModule.ResetMode();
				if (duelModule.IsValidAction(action))
				{
					AddAction(action);
				}
			}
			else if (detailCardModule.IsMoveMode())
			{
				Slot originalSlot = Battlefield.GetSlot(detailCardModule.GetCardId());
				// Clicking the character's own slot ends move mode without queueing a move.
				if (slot != originalSlot)
				{
					var action = new DuelActionMoveCharacter(MyPlayerNo, originalSlot.SlotEnum, slot.SlotEnum);
					AddAction(action);
				}
				detailCardModule.ResetMode();
			}
			else if (!detailCardModule.IsOpen())
			{
				Character character = slot.Character;
				Notice notice = slot.Notice;
				// When the duel sets checkDetailPopupCardName, only a character with exactly that
				// name may open the popup; a notice on an empty slot skips this name check.
				bool isCheckCardDetail = !duelModule.Duel.HasFlag(DuelFlag.DisableDetailCardPopup);
				if (character != null && !duelModule.Duel.checkDetailPopupCardName.IsNullOrEmpty())
				{
					if (duelModule.Duel.checkDetailPopupCardName != character.Card.Name)
						isCheckCardDetail = false;
				}

				if (isCheckCardDetail)
				{
					if (character != null)
					{
						var card = character.Card;
						// The move option is offered only if the duel reports the character
						// movable and the hand is not in observe mode.
						var isMovable = duelModule.IsCharacterMovable(MyPlayerNo, slot.SlotEnum);
						detailCardModule.Open(
							card, 
							false, 
							(isMovable && !myPlayerHand.IsObserveMode) ? true : false,
							false,
							false,
							default(Vector3));

						// HP and attack come from the duel's character data when it is found,
						// otherwise from the presented character.
						EvtaRel.Duel.Character dataSource = duelModule.FindCharacter(card.CardId);
						if (dataSource != null)
						{
							detailCardModule.SetParameters(dataSource.GetHp(), dataSource.GetAttack());
						}
						else
						{
							detailCardModule.SetParameters(character.GetHp(), character.GetAtk());
						}
					}
					else if (notice != null && notice.Card != null)
					{
						detailCardModule.Open(
							notice.Card,
							false,
							false,
							false,
							false,
							default(Vector3));
						if (notice.Option != null)
						{
							detailCardModule.SetParameters(notice.Option.Hp, notice.Option.BaseAtk);
						}
					}
				}
			}

			// Every click returns to Default, whose BeginState clears the glows again.
			slotEventFSM.SwitchTo(SlotEventState.Default);
		}

		[FSM, Handler("Slot")]
		void Pushed(MVUIMessage.AssistHold msg)
		{
			Slot slot = msg.GameObject.GetComponent<Slot>() ?? msg.GameObject.GetComponent<Character>().Slot;
			// Holding a slot already marked SelectedCharacter aborts back to Default.
			if (slot.IsState(Slot.GlowState.SelectedCharacter))
			{
				slotEventFSM.SwitchTo(SlotEventState.Default);
				return;
			}

			// Unlike begin-drag, assist-hold does not check the slot owner, so it shows the
			// movable glow for any occupied slot.
			if (slot.Character != null)
			{
				int cardId = slot.Character.Card.CardId;
				SetMovableSlotGlow(cardId);
				SetGradientAll(slot);
			}

			slotEventFSM.SwitchTo(SlotEventState.Drag);
		}

		[FSM, Handler("Slot")]
		void Pushed(MVUIInputModule.MVUIBeginDrag msg)
		{
			detailCardModule.ResetMode();

			Slot slot = msg.GameObject.GetComponent<Slot>() ?? msg.GameObject.GetComponent<Character>().Slot;
			// Drags may start only from the local player's slots.
			if (slot.PlayerNo != MyPlayerNo || slot.IsState(Slot.GlowState.SelectedCharacter))
			{
				slotEventFSM.SwitchTo(SlotEventState.Default);
				return;
			}

			if (slot.Character)
			{
				int cardId = slot.Character.Card.CardId;

				SetMovableSlotGlow(cardId);

				// The gradient uses the slot recorded at press time, which is null if that slot
				// was empty.
				if (charMoveStartSlot != null)
					SetGradientAll(charMoveStartSlot);

				UpdateMoveRecommendation(slot);
			}

			slotEventFSM.SwitchTo(SlotEventState.Drag);
		}

		[FSM]
		void Drag(Updating e)
        {
		}

		[FSM]
		void Drag(BeginState e)
		{
			EnablePointer();
		}

		[FSM, Handler("Slot")]
		void Drag(MVUIInputModule.MVUIDrag msg)
		{
			// The pointer follows the drag's origin and delta when one exists.
			if (mousePointer)
				mousePointer.UpdatePosition(msg.Origin, msg.Delta);
		}

		[FSM, Handler("Slot")]
		void Drag(MVUIInputModule.MVUIEnter msg)
		{
			// Hover targeting works only on the local player's turn and with an occupied start
			// slot.
			if (duelModule.Duel.TurnSide != MyPlayerNo)
				return;

			if (charMoveStartSlot == null || charMoveStartSlot.Character == null)
				return;

			Slot slot = msg.GameObject.GetComponent<Slot>();
			if (slot == null)
				slot = msg.GameObject.GetComponent<Character>().Slot;
			charMoveEndSlot = slot;

			var character = charMoveStartSlot.Character;
			// The movable glow is reapplied on each enter, which replaces the previous hover's
			// focus before the new one is marked.
			SetMovableSlotGlow(character.Card.CardId);
			if (charMoveStartSlot.SlotEnum == charMoveEndSlot.SlotEnum)
				return;

			// From here on, character refers to the occupant of the hovered slot, not the one
			// being moved.
			character = charMoveEndSlot.Character;
			charMoveStartSlot.SetGlowState(Slot.GlowState.SelectedCharacter);
			List<Slot> enableSlots = GetMovableSlotList(charMoveStartSlot.SlotEnum);
			// On an unreachable slot, a visible occupant gets the Unreachable gradient and no
			// arrow is drawn; charMoveEndSlot stays set.
			if (!enableSlots.Contains(charMoveEndSlot))
			{
				if (character && character.IsAppear)
					character.Gradient.TurnOn(Character.GradientType.Unreachable);
				return;
			}
			// The last argument is true when the moving character's slot belongs to Player1.
			charMoveEndSlot.SetArrowState(charMoveStartSlot.SlotEnum, charMoveEndSlot.SlotEnum, charMoveStartSlot.PlayerNo == PlayerNo.Player1 ? true : false);

			// A neutral slot is focused, a slot on the mover's own side gets no focus, and an
			// opposing slot is focused with its visible occupant marked Attackable.
			if (charMoveEndSlot.PlayerNo == PlayerNo.Neutral)
			{
				charMoveEndSlot.SetGlowState(Slot.GlowState.FocusedTarget);
			}
			else if (charMoveEndSlot.PlayerNo == charMoveStartSlot.PlayerNo)
			{
				// do nothing
			}
			else
			{
				if (character && character.IsAppear)
				{
					character.Gradient.TurnOn(Character.GradientType.Attackable);
				}
				charMoveEndSlot.SetGlowState(Slot.GlowState.FocusedTarget);
			}

			SoundModule.PlaySoundGroup("Bf_Stage_CharDrag", 1f);
		}

		[FSM, Handler("Slot")]
		void Drag(MVUIInputModule.MVUIExit msg)
		{
			if (charMoveStartSlot)
			{
				// Exit also fires when moving between slots, so a raycast of up to 100 units takes
				// the first hit whose full name contains "Slot" to tell whether the pointer is
				// still over a slot.
				Ray ray = gameCamera.ScreenPointToRay(Input.mousePosition);
				RaycastHit[] hits = Physics.RaycastAll(ray, 100f);
				Slot hoveredSlot = null;
				foreach (RaycastHit hit in hits)
				{
					if (hit.transform.GetFullName().Contains("Slot"))
					{
						hoveredSlot = hit.transform.GetComponent<Slot>();
						break;
					}
				}

				var character = charMoveStartSlot.Character;
				// If the pointer is over no slot or back over the start slot, the gradient is
				// restored from the start slot.
				if (hoveredSlot == null || hoveredSlot.SlotEnum == charMoveStartSlot.SlotEnum)
				{
					SetGradientAll(charMoveStartSlot);
					if (!character)
					{
						DisableSlotGlow();
					}
				}

				if (character)
				{
					SetMovableSlotGlow(character.Card.CardId);
				}
			}
			// Leaving a slot always clears the end slot, so releasing outside every slot queues no
			// move.
			charMoveEndSlot = null;
		}

		[FSM, Handler("Slot")]
		void Drag(MVUIInputModule.MVUIUp msg)
		{
			// A move is queued only when both endpoints are set and differ; release always returns
			// to Default.
			if (charMoveEndSlot != null)
			{
				if (charMoveStartSlot != null)
				{
					if (charMoveStartSlot != charMoveEndSlot)
					{
						var action = new DuelActionMoveCharacter(MyPlayerNo, charMoveStartSlot.SlotEnum, charMoveEndSlot.SlotEnum);
						AddAction(action);
					}
				}
			}
			slotEventFSM.SwitchTo(SlotEventState.Default);
		}

		//---------------------------------------------------------------- Front UI Layer Status infomation popup
		[Handler]
		void OnHandle(HideAllInfoWindow msg)
		{
			leaderInfoPopup.Close();
			if (detailCardModule.IsOpen())
			{
				detailCardModule.Close();
			}
		}

		[Handler("Front UI Layer/EndTurnButton")]
		void OnEndTurnClicked(MVUIInputModule.MVUIClick msg)
		{
			var action = new DuelActionEndMainPhase(MyPlayerNo);
			if (duelModule.IsValidAction(action))
			{
				duelModule.AddDuelAction(action);
				// The button is disabled only when the end-phase action is accepted, while the
				// click sound plays regardless.
				endTurnBtn.Interactable = false;
			}
			SoundModule.PlayUISound(UISound.Click);
		}

		[Handler]
		void OnHandle(SweepBattlefieldMessage msg)
		{
			PlayerNo player = msg.Player;
			float interval = PresentationDataRepository.Data.BattlefieldRadar.Interval;
			EnumDictionary<SlotEnum, int> slotEnumResourcePair = msg.SlotEnumResourcePair;
			// Each row's slots receive a SweepMessage delayed by a row offset times the interval.
			// For example, with Row 5 and interval 0.1, Player1 sweeps row 0 at 0 and row 4 at
			// 0.4, while Player2 sweeps row 4 at 0 and row 0 at 0.4. Any other player value
			// dispatches no slot messages.
			for (int i = 0; i < EvtaRel.Duel.Battlefield.Row; i++)
			{
				List<EvtaRel.Duel.Slot> lineSlots = Duel.Battlefield.GetLineSlots(i);
				foreach (var slot in lineSlots)
				{
					// A slot missing from the resource map is swept with 0 resources.
					int resource = 0;
					if (slotEnumResourcePair.ContainsKey(slot.SlotEnum))
						resource = slotEnumResourcePair[slot.SlotEnum];

					var sweepMessage = new BattlefieldModule.SweepMessage()
					{
						PlayerNo = player,
						SlotEnum = slot.SlotEnum,
						ResourceCount =	resource
					};

					if (player == PlayerNo.Player1)
					{
						sweepMessage.DelayedDispatch(i * interval);
					}
					else if (player == PlayerNo.Player2)
					{
						sweepMessage.DelayedDispatch((EvtaRel.Duel.Battlefield.Row - i - 1) * interval);
					}
				}
			}
			var sweepDoneMessage = new SweepDoneMessage();
			sweepDoneMessage.PlayerNo = player;
			// The done message lands one interval after the last row; in the example above, at
			// 0.5. It is sent even when no slot messages were dispatched.
			sweepDoneMessage.DelayedDispatch(EvtaRel.Duel.Battlefield.Row * interval);
		}

		[Handler]
		void OnHandle(SetTurnSideMessage msg)
		{
		}
	}
}
