using System.Collections.Generic;
using EvtaRel.Data;
using EvtaRel.Duel.Execution;
using Newtonsoft.Json;
using System.Linq;
using System;
using Melvezo;
using UnityEngine;

namespace EvtaRel.Duel.Action
{
	public class DuelActionMoveCharacter : DuelActionBase, IDuelAIUsableAction
	{
		[JsonProperty]
		public readonly SlotEnum startSlotEnum;

		[JsonProperty]
		public readonly SlotEnum endSlotEnum;
	    public DuelActionMoveCharacter(PlayerNo playerNo, SlotEnum startSlotEnum, SlotEnum endSlotEnum) : base(playerNo) { this.startSlotEnum = startSlotEnum; this.endSlotEnum = endSlotEnum; }

		/// <summary>
		/// Checks are ordered from cheapest duel-wide rules to per-slot and trigger rules; every
		/// failure rejects the move.
		/// </summary>
		public override bool Validate( Duel duel )
		{
			// 액션을 사용할 수 없는 플레이어냐?
			if (duel.TurnSide != this.playerNo)
			{
				return false;
			}

			// 액션을 사용할 수 있는 페이즈냐?
			if (duel.Phase != Phase.MainPhase)
			{
				return false;
			}

			// 중립 플레이어냐?
			if (this.playerNo == PlayerNo.Neutral || this.playerNo == PlayerNo.Unoccupied)
			{
				return false;
			}

			if (duel.Flags.Contains(DuelFlag.DisableCharacterMove))
			{
				return false;
			}

			// 해당 슬롯에 이동 못하게 하는 플래그가 켜져있는지
			Battlefield battlefield = duel.Battlefield;
			Slot sourceSlot = battlefield.GetSlot(this.startSlotEnum);
			if (sourceSlot.Flags.Contains(SlotFlag.DisableMoveFrom))
			{
				return false;
			}

			// 이동할 수 있는 상대인지?
			// 이동할 수 없는 상대인지?
			Slot targetSlot = battlefield.GetSlot(this.endSlotEnum);
			Character targetCharacter = targetSlot.GetCharacter();
			// Moving onto an occupied slot is an attack, so it needs an enemy target that can be
			// defeated.
			if (targetCharacter != null)
			{
				Character sCharacter = sourceSlot.GetCharacter();
				if (sCharacter != null)
				{
					// 같은 팀?
					if (sCharacter.Controller == targetCharacter.Controller)
					{
						return false;
					}

					// 섬멸될 일이 없는 상태인가?
					if (targetCharacter.HasFlag(CharacterFlag.Unbeatable))
					{
						return false;
					}
				}
			}


			// 타입 홀더
			var holder = duel.Battlefield;

			// 이동 시킬 캐릭터
			Slot slot = holder.GetSlot(this.startSlotEnum);
			Character character = slot.GetCharacter();
			if (character == null)
			{
				return false;
			}
			if (!character.IsMovableByTrigger() )
			{
				return false;
			}

			// 동일 슬롯인지?
			if (this.startSlotEnum == this.endSlotEnum)
			{
				return false;
			}

			// 이동 대상 캐릭터가 액션 주체가 가진 캐릭터인지?
			if (character.Controller != playerNo) // 해당 캐릭터 주인이 액션 주체인지?
			{
				return false;
			}

			// Adjacent slots need no trigger; farther moves need a character trigger granting
			// them.
			if (SlotEnumHelper.IsNeighborSlotEnum(this.startSlotEnum, this.endSlotEnum))
			{
				// 원터치 이동?
			}
			else
			{
				// 이동 하려는 캐릭터에 이동 이벤트가 있는지
				var name = character.Name;
				var triggers = duel.TriggerTable.GetTriggerDatas(name);
				if (triggers == null)
				{
					return false;
				}

				// 모든 이벤트가 동시에 실행 될 수 있는지
				if (!character.IsTriggerUsable())
				{
					return false;
				}

				// 라이노 상황에서 트리거가 사용가능한지
				if (!DuelCalculator.IsTriggerUsable(duel, playerNo))
				{
					return false;
				}

				// A rhino move travels exactly two slots and is blocked by any character in the
				// slot between.
				if (triggers.Exists(x => x.Action == ActionType.RhinoAction))
				{
					if (!SlotEnumHelper.IsTwoSlotDistanceSlotEnum(this.startSlotEnum, this.endSlotEnum, out int row, out int index))
					{
						return false;
					}
					SlotEnum nextSlotEnum = Slot.GetSlotEnum(row, index);
					Slot nextSlot = holder.GetSlot(nextSlotEnum);
					if (nextSlot.GetCharacter() != null)
					{ // 중간에 캐릭터가 장애물로 존재하면 이동 실패
						return false;
					}
				}

				else if (triggers.Exists(x => x.Action == ActionType.VisionMove))
				{
					// A vision move also needs a two-slot distance but may pass over occupied
					// slots.
					if (!SlotEnumHelper.IsTwoSlotDistanceSlotEnum(this.startSlotEnum, this.endSlotEnum, out int row, out int index))
					{
						return false;
					}
				}
				else
				{
					return false;
				}
			}

			// 이동 될 슬롯에 이동 하지 못하게 하는 플래그가 켜져있는지
			targetSlot = holder.GetSlot(this.endSlotEnum);
			if (targetSlot.Flags.Contains(SlotFlag.DisableMoveTo))
			{
				return false;
			}

			return true;
		}

		public override List<IExecution> Process( Duel duel)
		{
			List<IExecution> executions = new List<IExecution>();

			// 캐릭터가 없는 경우가 있을까?
			var battlefield = duel.Battlefield;
			var sourceCharacter= battlefield.GetSlot(this.startSlotEnum).GetCharacter();
			if (sourceCharacter != null)
			{
				// 이동후 전투 판정
				var battleWithCharacter = battlefield.GetSlot(this.endSlotEnum).GetCharacter();
				// Moving into an occupied slot resolves combat; the move flag and log are added
				// only if the defender drops to 0 HP or below.
				if (battleWithCharacter != null)
				{
					// 대결
					var combatResult = DuelCalculator.MoveCombatResult(duel, sourceCharacter.CardId, battleWithCharacter.CardId, DuelConstant.DefenderCounterRatio);
					executions.Add(new CombatCharacter(combatResult));
					executions.AddRange(combatResult.SlotExecutions);

					if (combatResult.Defender.Hp <= 0)
					{
						executions.Add(new SetDuelFlag(DuelFlag.CombatOccured, true));
						executions.Add(new SetCharacterMoveFlag(sourceCharacter.CardId, startSlotEnum.GetIndex(), endSlotEnum.GetIndex()));

						MoveActionLog actionLog = new MoveActionLog(duel.Turn, sourceCharacter.CardId, this.endSlotEnum);
						executions.Add(new AddActionLog(this.playerNo, actionLog));
					}
				}
				else
				{
					// 전투가 없으면서 라이노가 전투 상대 없이 이동할 때 리포트에서 중복으로 쌓이는 문제 해결을 위해 분리
					executions.Add(new SetDuelFlag(DuelFlag.CombatOccured, false));
					executions.Add(new SetCharacterMoveFlag(sourceCharacter.CardId, startSlotEnum.GetIndex(), endSlotEnum.GetIndex()));

					MoveActionLog actionLog= new MoveActionLog(duel.Turn, sourceCharacter.CardId, this.endSlotEnum);
					executions.Add(new AddActionLog(this.playerNo, actionLog));
				}

				executions.Add(new SetPlayerLastUsedAction(this.playerNo, new LastUsedAction(LastUsedActionType.Move, sourceCharacter.CardId)));
			}
			else
			{
				Trace.Warning("이동할 캐릭터가 없습니다");
			}

			// Every action normally advances the phase unless a duel flag holds it, and the turn
			// timeout flag is reset along with it.
			if (duel.HasFlag(DuelFlag.DisableEndPhase) == false)
			{
				// 어떤 액션이 끝나면 다음 페이즈로 넘어가는게 원칙
				executions.Add(new SetPhase(this.playerNo, duel.Phase.GetNextPhase()));
				executions.Add(new ResetPlayerFlag(this.playerNo, PlayerFlag.TurnTimeout));
			}

			return executions;
		}

		/// <summary>
		/// Two move actions match when player and both slots are equal.
		/// </summary>
		public bool IsSameAction(IDuelAIUsableAction action)
		{
			var cast = action as DuelActionMoveCharacter;
			if (cast == null)
			{
				return false;
			}
			if (cast.playerNo != this.playerNo)
			{
				return false;
			}
			if (cast.startSlotEnum != this.startSlotEnum)
			{
				return false;
			}

			if (cast.endSlotEnum != this.endSlotEnum)
			{
				return false;
			}

			return true;
		}
	}
 }
