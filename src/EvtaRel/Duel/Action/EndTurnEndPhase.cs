/*
 * Closes the current player's turn by building the executions for the turn-end phase. Each step
 * runs against a clone of the duel, so later steps see what earlier ones changed. It drops one
 * cosmic cube, then ages timed conditions on the player, characters, area and slots, removing
 * those that expire. Finally it clears per-turn flags, passes the turn to the other side and moves
 * to the next phase.
 */
using System.Collections.Generic;
using EvtaRel.Data;
using EvtaRel.Duel.Execution;

namespace EvtaRel.Duel.Action
{
	internal class EndTurnEndPhase : DuelActionBase
	{
		public EndTurnEndPhase( PlayerNo playerNo ) : base (playerNo)
		{
		}

		public override bool Validate( Duel duel )
		{
			if (duel.TurnSide != this.playerNo)
			{
				return false;
			}

			if (duel.Phase != Phase.TurnEndPhase)
			{
				return false;
			}

			return true;
		}

		public override List<IExecution> Process( Duel duel)
		{
			List<IExecution> executions = new List<IExecution>();

			// simulated
			var simulated = duel.Clone() as Duel;

			// 플레이어
			var player = simulated.GetPlayer(this.playerNo);
			{
				executions.AddRange(DuelCalculator.CreateDropCosmicCubeExecutions(simulated, this.playerNo, 1));
			}

			var playerConditions = player.GetConditions();
			// Iterates from the end so that a condition removed from the clone's list mid-loop
			// does not shift the indices still to be visited.
			for (int i = playerConditions.Count - 1; i >= 0; i--)
			{
				var playerCondition = playerConditions[i];
				// Conditions without a duration are skipped: they are neither aged nor expired.
				if (playerCondition.Duration == null) continue;

				List<IExecution> conditionExecutions = new List<IExecution>();

				// Example: Duration 2 with ElapsedTurn 1 gives 2 here, which meets the duration,
				// so the condition is removed at this turn end.
				int elapsedTurn = playerCondition.ElapsedTurn + 1;
				int conditionId = playerCondition.ConditionId;
				conditionExecutions.Add(new SetPlayerConditionElapsedTurn(playerNo, conditionId, elapsedTurn));
				if (playerCondition.Duration != null && playerCondition.Duration <= elapsedTurn)
				{
					// The removal side effects are gathered before the RemovePlayerCondition that
					// drops the condition itself.
					conditionExecutions.AddRange(playerCondition.ProcessRemoveCondition(simulated, player));
					conditionExecutions.Add(new RemovePlayerCondition(playerNo, conditionId));
				}

				foreach (IExecution execution in conditionExecutions)
				{
					// Applying each step to the clone right away lets the later condition passes
					// work on up-to-date state.
					execution.Execute(simulated);
				}
				executions.AddRange(conditionExecutions);
			}

			// 배틀필드
			{
				var battlefield = simulated.Battlefield;
				{
					// 캐릭터
					battlefield.ForEachCharacter(
						(Slot slot, Character character) =>
						{
							// Character conditions age by the same rule; on expiry their removal
							// executions come from ConditionFactory.
							var characterConditions = character.GetConditionList();
							for (int i = characterConditions.Count - 1; i >= 0; i--)
							{
								var condition = characterConditions[i];
								if (condition.Duration == null) continue;

								List<IExecution> conditionExecutions = new List<IExecution>();

								int elapsedTurn = condition.ElapsedTurn + 1;
								conditionExecutions.Add(new SetConditionElapsedTurn(character.CardId, condition.ConditionId, elapsedTurn));
								if (condition.Duration != null && condition.Duration <= elapsedTurn)
								{
									conditionExecutions.AddRange(ConditionFactory.CreateRemoveConditionExecution(simulated, character.CardId, condition));
								}

								foreach (IExecution execution in conditionExecutions)
								{
									execution.Execute(simulated);
								}
								executions.AddRange(conditionExecutions);
							}
						}
					);

					var areaConditions = battlefield.AreaConditions;
					// Area conditions age the same way and, once expired, are removed without any
					// extra side-effect executions.
					for (int i = areaConditions.Count - 1; i >= 0; i--)
					{
						var areaCondition = areaConditions[i];
						if (areaCondition.Duration == null) continue;

						List<IExecution> conditionExecutions = new List<IExecution>();

						int elapsedTurn = areaCondition.ElapsedTurn + 1;
						conditionExecutions.Add(new SetAreaConditionElapsedTurn(areaCondition.ConditionId, elapsedTurn));
						if (areaCondition.Duration != null && areaCondition.Duration <= elapsedTurn)
						{
							conditionExecutions.Add(new RemoveAreaCondition(areaCondition.ConditionId));
						}

						foreach (IExecution execution in conditionExecutions)
						{
							execution.Execute(simulated);
						}
						executions.AddRange(conditionExecutions);
					}

					// 슬롯
					battlefield.ForEachSlot(
						(Slot slot) =>
						{
							var slotConditions = slot.SlotConditions;
							for (int i = slotConditions.Count - 1; i >= 0; i--)
							{
								var condition = slotConditions[i];
								if (condition.Duration == null) continue;

								List<IExecution> conditionExecutions = new List<IExecution>();

								int elapsedTurn = condition.ElapsedTurn + 1;
								// The elapsed-turn update goes straight into the returned list;
								// only the removal executions are run on the clone.
								executions.Add(new SetSlotConditionElapsedTurn(slot.SlotEnum, condition.ConditionId, elapsedTurn));
								if (condition.Duration != null && condition.Duration <= elapsedTurn)
								{
									conditionExecutions.AddRange(SlotConditionFactory.CreateRemoveSlotConditionExecutions(simulated, slot.SlotEnum, condition.ConditionId));
								}

								foreach (IExecution execution in conditionExecutions)
								{
									execution.Execute(simulated);
								}
								executions.AddRange(conditionExecutions);
							}
						}
					);
				}

				// 드로우 플래그 초기화
				List<PlayerNo> playerNos = new List<PlayerNo>() { PlayerNo.Player1, PlayerNo.Player2 };
				// The draw, discard and knockout flags are cleared for both players, not only for
				// the one ending the turn.
				foreach (PlayerNo playerNo in playerNos)
				{
					executions.Add(new ResetPlayerFlag(playerNo, PlayerFlag.DrawCard));
					executions.Add(new ResetPlayerFlag(playerNo, PlayerFlag.DiscardCard));
					executions.Add(new ResetPlayerFlag(playerNo, PlayerFlag.Knockouted));
				}
				if (player.HasFlag(PlayerFlag.BattleLineAttackOccurred))
				{
					executions.Add(new ResetPlayerFlag(this.playerNo, PlayerFlag.BattleLineAttackOccurred));
				}

				// 턴종료 시점의 턴
				PlayerNo turnSide = this.playerNo.GetOppositePlayerNo();
				executions.Add(new SetTurnSide(turnSide));
				// Example: when Player1 ends turn 3, play passes to Player2 still on turn 3; when
				// Player2 then ends, the turn becomes 4.
				if (this.playerNo == PlayerNo.Player2)
				{
					int turn = simulated.Turn + 1;
					executions.Add(new SetTurn(turn));
				}

				executions.Add(new SetPhase(turnSide, simulated.Phase.GetNextPhase()));

			return executions;
		}
	}
 }
}
