/*
 * Turns player actions into duel executions and answers questions about what a player may do. Each
 * public method either hands an action to its own Validate/Process or builds a candidate action
 * for each slot and keeps the slots whose action validates, so the legality rules live in the
 * action classes. ProcessAction and ProcessDuelExecution do nothing once duel.IsDuelEnd is set. A
 * rejected recruit or event-card use produces a hand-recovery execution instead of the action's
 * own executions.
 */
using System.Collections.Generic;
using EvtaRel;
using EvtaRel.Data;
using EvtaRel.Duel.Action;
using EvtaRel.Duel.Execution;
using System.Runtime.CompilerServices;
namespace EvtaRel.Duel
{
	public static class DuelProcessor
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool ValidateAction(EvtaRel.Duel.Duel duel, EvtaRel.Duel.Action.IDuelAction action)
		{
			// A null action counts as invalid, which covers CreateUseCardAction returning null for
			// a character card with no slot or an unhandled card type.
			if (action == null)
			{
				return false;
			}
			return action.Validate(duel);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static List<EvtaRel.Duel.Execution.IExecution> ProcessAction(EvtaRel.Duel.Duel duel, EvtaRel.Duel.Action.IDuelAction action)
		{
			// After the duel has ended the action is not validated at all and the caller gets an
			// empty execution list.
			if (duel.IsDuelEnd)
			{
				return new List<EvtaRel.Duel.Execution.IExecution>();
			}
			bool isValid = action.Validate(duel);
			if (!isValid)
			{
				// For an invalid card-use action, the only result is an execution that gives the
				// card back to its player's hand; any other invalid action yields an empty list.
				List<EvtaRel.Duel.Execution.IExecution> executions = new List<EvtaRel.Duel.Execution.IExecution>();
				DuelActionRecruitCharacter duelActionRecruitCharacter = action as DuelActionRecruitCharacter;
				if (duelActionRecruitCharacter != null)
				{
					executions.Add(new RecoverHandWhenUseCardActionFail(duelActionRecruitCharacter.playerNo, duelActionRecruitCharacter.cardId));
				}
				DuelActionUseActionCard duelActionUseActionCard = action as DuelActionUseActionCard;
				if (duelActionUseActionCard != null)
				{
					executions.Add(new RecoverHandWhenUseCardActionFail(duelActionUseActionCard.playerNo, duelActionUseActionCard.cardId));
				}
				return executions;
			}
			return action.Process(duel);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void ProcessDuelExecution(EvtaRel.Duel.Duel duel, EvtaRel.Duel.Execution.IExecution execution)
		{
			if (duel.IsDuelEnd)
			{
				return;
			}
			execution.Execute(duel);
		}

		/// <summary>
		/// Character cards need a slot and give null without one; event cards accept a null slot;
		/// every other card type gives null.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static EvtaRel.Duel.Action.IDuelAction CreateUseCardAction(PlayerNo playerNo, int cardId, SlotEnum? slotEnum, EvtaRel.Data.CardType cardType)
		{
			EvtaRel.Duel.Action.IDuelAction result = null;
			switch (cardType)
			{
			case EvtaRel.Data.CardType.MeleeCharacterCard:
			case EvtaRel.Data.CardType.RangeCharacterCard:
				if (slotEnum.HasValue)
				{
					result = new DuelActionRecruitCharacter(playerNo, cardId, slotEnum.Value);
				}
				break;
			case EvtaRel.Data.CardType.EventCard:
				result = new DuelActionUseActionCard(playerNo, cardId, slotEnum);
				break;
			}
			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static List<EvtaRel.Duel.Slot> GetValidatedSlotList(EvtaRel.Duel.Duel duel, PlayerNo playerNo, int cardId)
		{
			List<EvtaRel.Duel.Slot> validSlots = new List<EvtaRel.Duel.Slot>();
			CardDesc cardDesc = duel.FindCardDesc(cardId);
			// An unavailable card has no valid slots, so the list stays empty.
			if (!cardDesc.IsCardAvailable)
			{
				return validSlots;
			}
			EvtaRel.Data.CardData cardData = duel.CardFactory.GetCardData(cardDesc);
			EvtaRel.Data.CardType cardType = cardData.cardType;
			// Builds one candidate use-card action per battlefield slot and keeps the slots whose
			// action validates, in ForEachSlot order.
			duel.Battlefield.ForEachSlot(new System.Action<EvtaRel.Duel.Slot>(slot =>
			{
				Action.IDuelAction duelAction = CreateUseCardAction(playerNo, cardId, slot.SlotEnum, cardType);
				if (ValidateAction(duel, duelAction))
				{
					validSlots.Add(slot);
				}
			}));
			return validSlots;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static List<EvtaRel.Duel.Slot> GetMovableSlotList(EvtaRel.Duel.Duel duel, PlayerNo playerNo, SlotEnum slotEnum)
		{
			List<EvtaRel.Duel.Slot> validSlots = new List<EvtaRel.Duel.Slot>();
			EvtaRel.Duel.Slot startSlot = duel.Battlefield.GetSlot(slotEnum);
			// An empty start slot yields no destinations; otherwise every slot, including the
			// start slot, is tried as a move target and DuelActionMoveCharacter decides.
			if (startSlot.GetCharacter() != null)
			{
				duel.Battlefield.ForEachSlot(new System.Action<EvtaRel.Duel.Slot>(slot =>
				{
					DuelActionMoveCharacter duelAction = new DuelActionMoveCharacter(playerNo, startSlot.SlotEnum, slot.SlotEnum);
					if (ValidateAction(duel, duelAction))
					{
						validSlots.Add(slot);
					}
				}));
			}
			return validSlots;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool IsCardUsable(EvtaRel.Duel.Duel duel, PlayerNo playerNo, int cardId)
		{
			bool result;
			// Only the player whose turn it is, during the main phase, can use cards.
			if (duel.TurnSide == playerNo && duel.Phase == Phase.MainPhase)
			{
				CardDesc cardDesc = duel.FindCardDesc(cardId);
				EvtaRel.Data.CardData cardData = duel.CardFactory.GetCardData(cardDesc);
				switch (cardData.cardType)
				{
				case EvtaRel.Data.CardType.MeleeCharacterCard:
				case EvtaRel.Data.CardType.RangeCharacterCard:
					// Any empty slot makes a character card usable here; no slot-specific
					// validation is run, unlike GetValidatedSlotList.
					result = (duel.Battlefield.GetEmptySlots().Count > 0);
					break;
				case EvtaRel.Data.CardType.EventCard:
					result = IsEventCardUsable(duel, playerNo, cardId);
					break;
				default:
					result = false;
					break;
				}
			}
			else
			{
				result = false;
			}
			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool IsEventCardUsable(EvtaRel.Duel.Duel duel, PlayerNo playerNo, int cardId)
		{
			bool result = false;
			// Tries every slot as the event card's target and stops at the first one that
			// validates.
			foreach (SlotEnum value in Battlefield.GetSlotEnumList())
			{
				DuelActionUseActionCard duelActionUseActionCard = new DuelActionUseActionCard(playerNo, cardId, value);
				if (duelActionUseActionCard.Validate(duel))
				{
					result = true;
					break;
				}
			}
			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool IsNonTargetingEventCardUsable(EvtaRel.Duel.Duel duel, PlayerNo playerNo, int cardId)
		{
			CardDesc card = duel.FindCardDesc(cardId);
			List<EvtaRel.Data.TriggerData> effectTriggerData = duel.TriggerTable.GetTriggerDatas(card.Name, false);
			if (effectTriggerData == null)
			{
				return false;
			}
			bool result = false;
			// Only the first trigger of type EventCard decides; a card with no such trigger, or
			// with no trigger list, is reported as not usable.
			foreach (EvtaRel.Data.TriggerData data in effectTriggerData)
			{
				if (data.Trigger != EvtaRel.Data.TriggerType.EventCard)
				{
					continue;
				}
				result = data.TargettingData.IsNontargetting;
				break;
			}
			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool IsCharacterMovable(EvtaRel.Duel.Duel duel, PlayerNo playerNo, SlotEnum slotEnum)
		{
			Slot slot = duel.Battlefield.GetSlot(slotEnum);
			if (slot.PlayerNo != playerNo)
			{
				return false;
			}
			if (slot.GetCharacter() == null)
			{
				return false;
			}
			// Movable slots are computed before the phase and turn check, but outside the player's
			// own main phase the answer is false whatever they contain.
			List<Slot> movableSlotList = GetMovableSlotList(duel, playerNo, slotEnum);
			if (duel.Phase != Phase.MainPhase || duel.TurnSide != playerNo)
			{
				return false;
			}
			return movableSlotList.Count > 0;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static List<SlotEnum> GetTargettingFilterEffectRange(EvtaRel.Duel.Duel duel, PlayerNo usePlayerNo, SlotEnum mainTarget, int cardId, TriggerData triggerData)
		{
			// Passes straight through to DuelCalculator with the same arguments.
			return DuelCalculator.GetTargetingFilterEffectRange(duel, usePlayerNo, mainTarget, cardId, triggerData);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool CheckSkipButtonStatus(EvtaRel.Duel.Duel duel, PlayerNo playerNo)
		{
			bool result;
			// Returns false as soon as one available character card in hand has at least one valid
			// slot; event cards are not checked, and an empty hand gives true.
			foreach (int cardId in duel.GetPlayer(playerNo).GetHand().CardIdList)
			{
				CardDesc cardDesc = duel.FindCardDesc(cardId);
				if (cardDesc.IsCardAvailable)
				{
					if (EvtaRel.Data.CardTypeExt.IsCharacterCard(duel.CardFactory.GetCardData(cardDesc).cardType))
					{
						List<Slot> validatedSlotList = GetValidatedSlotList(duel, playerNo, cardId);
						if (validatedSlotList.Count > 0)
						{
							result = false;
							return result;
						}
					}
				}
			}
			result = true;
			return result;
		}
	}
}
