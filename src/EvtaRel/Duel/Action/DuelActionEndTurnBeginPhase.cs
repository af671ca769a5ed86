/*
 * Closes the turn-begin phase for the turn player. Process clones the duel and treats the clone as
 * scratch state: most executions it produces are both added to the returned list and run on the
 * clone, so later steps see earlier effects, while the real duel is only read. In order, it sweeps
 * the battlefield with a snapshot of slot resources, advances every character's turn count, moves
 * to the next phase, and fires leader skills. It then runs the begin-phase effects of player,
 * character and area conditions and, in campaign stages, clears an end-turn flag.
 */
using System.Collections.Generic;
using System;
using EvtaRel.Duel.Execution;

namespace EvtaRel.Duel.Action
{
    public class DuelActionEndTurnBeginPhase : DuelActionBase
    {
        /// <summary>
        /// Any code that maps to 0 fires its leader skill at this point; every other name maps to
        /// 999 and is not triggered here.
        /// </summary>
        int GetLeaderSkillPriority(string leaderSkillCode)
        {
            switch (leaderSkillCode)
            {
                case "IronManModel38TonyStark":
                    return 0;
                case "HelaHelaOdinsdottir":
                    return 0;
                case "SurturSurtur":
                    return 0;
                case "VenomEdwardBrock":
                    return 0;
                case "Thanos":
                    return 0;
                case "BlackPantherTChalla":
                    return 0;
                case "SpiderManPeterParker":
                    return 0;
                default:
                    return 999;
            }
        }

        public DuelActionEndTurnBeginPhase(PlayerNo playerNo) : base(playerNo)
        {
        }

        public override bool Validate(Duel duel)
        {
            if (duel.TurnSide != this.playerNo)
            {
                return false;
            }

            if (duel.Phase != Phase.TurnBeginPhase)
            {
                return false;
            }

            return true;
        }

        // 턴이 넘어가는 것을 지칭합니다.
        public override List<IExecution> Process(Duel duel)
        {
            var executions = new List<IExecution>();

            // SweepBattlefield and SetPhase go into the returned list but are not run on this
            // clone; only the later groups are.
            var simulatedDuel = duel.Clone() as Duel;
            
            // 시작페이즈 진입시
            List<Slot> playerResourceSlots = simulatedDuel.Battlefield.GetResourceSlots();

            // 슬롯 리소스 테이블 생성
            var slotResourceTable = new Melvezo.EnumDictionary<SlotEnum, int>();
            // Resource values are read from the clone before anything has run on it, keyed by each
            // slot's SlotEnum.
            foreach (var slot in playerResourceSlots)
            {
                slotResourceTable.Add(slot.SlotEnum, slot.GetResource());
            }

            executions.Add(new SweepBattlefield(this.playerNo, slotResourceTable));

            // 자신의 등장 턴을 + 1 해준다.
            {
                var turnExecutions = new List<IExecution>();
                simulatedDuel.Battlefield.ForEachCharacter((slot, character) =>
                {
                    // Each value comes from the clone, so a character at turn 2 gets
                    // SetCharacterTurn with 3.
                    turnExecutions.Add(new SetCharacterTurn(character.CardId, character.Turn + 1));
                });
                executions.AddRange(turnExecutions);
                // These run only after ForEachCharacter has visited every character, and before
                // the conditions below read the clone.
                foreach (var execution in turnExecutions)
                {
                    execution.Execute(simulatedDuel);
                }
            }

            // Validate guarantees the current phase is TurnBeginPhase, so this is the phase after
            // it.
            executions.Add(new SetPhase(this.playerNo, duel.Phase.GetNextPhase()));

            // 자신 리더 스킬 불러오기
            {
                var leaderSkillExecutions = new List<IExecution>();
                var leader = simulatedDuel.GetLeader(this.playerNo);
                // Three checks must all pass: the skill is usable, the leader name is not null,
                // and GetLeaderSkillPriority returns 0.
                if (leader.IsLeaderSkillUsable)
                {
                    var leaderName = leader.GetLeaderNameForLeaderSkill();
                    if (leaderName != null)
                    {
						var leaderSkillPriority = GetLeaderSkillPriority(leaderName);
						if (leaderSkillPriority == 0)
						{
							leaderSkillExecutions.AddRange(TriggerProcessor.ProcessLeaderSkill(simulatedDuel, this.playerNo, leader));
                        }
                    }
                }

                executions.AddRange(leaderSkillExecutions);
                foreach (var execution in leaderSkillExecutions)
                {
                    execution.Execute(simulatedDuel);
                }
            }

            // 상대 리더 스킬 불러오기
            {
                var opponentLeaderSkillExecutions = new List<IExecution>();
                var opponentLeader = simulatedDuel.GetLeader(PlayerNoExtMethod.GetOppositePlayerNo(this.playerNo));
                if (opponentLeader.IsLeaderSkillUsable)
                {
					var leaderName = opponentLeader.GetLeaderNameForLeaderSkill();
					if (leaderName != null)
					{
						switch (leaderName)
						{
							// The only opponent leader skill fired here is the one named YmirYmir,
							// processed under the opponent's player number.
							case "YmirYmir":
								{
									opponentLeaderSkillExecutions.AddRange(TriggerProcessor.ProcessLeaderSkill(simulatedDuel, PlayerNoExtMethod.GetOppositePlayerNo(this.playerNo), opponentLeader));
								}
								break;
						}
					}
				}

                executions.AddRange(opponentLeaderSkillExecutions);
                foreach (var execution in opponentLeaderSkillExecutions)
                {
                    execution.Execute(simulatedDuel);
                }
            }

            // 플레이어 컨디션(지역, 법칙)의 시작 페이즈 종료 효과 발동
            {
                simulatedDuel.ForeachPlayer(player =>
                {
                    var conditions = player.GetConditions();
                    // Conditions are visited from last to first, and each one's executions run on
                    // the clone before the next condition is asked.
                    for (int i = conditions.Count - 1; i >= 0; i--)
                    {
                        var returnValues = conditions[i].ProcessEndTurnBeginPhase(simulatedDuel, player);
                        foreach (var execution in returnValues)
                        {
                            execution.Execute(simulatedDuel);
                        }
                        executions.AddRange(returnValues);
                    }
                });
            }

            // 캐릭터 버프의 시작 페이즈 종료 효과 발동
            {
                simulatedDuel.Battlefield.ForEachCharacter((slot, character) =>
                {
                    var conditions = character.GetConditionList();
                    for (int i = conditions.Count - 1; i >= 0; i--)
                    {
                        // Character conditions are identified by the character's CardId, not by
                        // its slot.
                        var returnValues = conditions[i].ProcessEndTurnBeginPhase(simulatedDuel, character.CardId);
                        foreach (var execution in returnValues)
                        {
                            execution.Execute(simulatedDuel);
                        }
                        executions.AddRange(returnValues);
                    }
                });
            }

            // 지역 조건 묶음의 시작 페이즈 효과 발동
            simulatedDuel.Battlefield.ForeachAreaCondition(condition =>
            {
                // Area conditions use ProcessTurnBeginPhase rather than an end-phase hook, and
                // each one's results are applied to the clone at once.
                var returnValues = condition.ProcessTurnBeginPhase(simulatedDuel);
                foreach (var execution in returnValues)
                {
                    execution.Execute(simulatedDuel);
                }
                executions.AddRange(returnValues);
            });

            // Only campaign stages get this step; the flag is chosen by whether the acting player
            // is MyPlayerNo, and it is set to false.
            if (duel.DuelType == DuelParameter.DuelType.CampaignStage)
            {
                executions.Add(new SetDuelFlag(this.playerNo == duel.MyPlayerNo ? DuelFlag.IsUserEndTurn : DuelFlag.IsOponentEndTurn, false));
            }
            

            return executions;
        }
    }
}
