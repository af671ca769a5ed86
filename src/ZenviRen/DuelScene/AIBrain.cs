using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ZenviRen.Data;
using EvtaRel;
using EvtaRel.Data;
using EvtaRel.Duel;
using EvtaRel.Duel.AI;
using EvtaRel.Duel.Action;
using UnityEngine;
using EngineAI = EvtaRel.Duel.AI.AICalculator;

namespace ZenviRen.DuelScene
{
    /// <summary>
    /// Chooses one main-phase action for an AI seat. Think runs the AITask list of the seat's AIMode (a default list when
    /// the data has none): tasks gather candidate actions, add bonuses to some, and ChooseBestAction scores every candidate
    /// by playing it on a copy of the duel (EvtaRel.Duel.AI.AICalculator) and picks the best. No choice ends the main phase.
    /// </summary>
    public partial class AIBrain
    {
        private static readonly List<AITask> DefaultTasks = new List<AITask>
        {
            AITask.ChangeUnusableCards, AITask.FindLethalAction, AITask.BuildCardActions, AITask.BuildMoveActions, AITask.BattleLineAttack,
            AITask.DefendBattleLineAttack, AITask.TakeResourceIfNotFull, AITask.FilterRecentAction, AITask.ChooseBestAction, AITask.TurnEnd,
        };

        private readonly EvtaRel.Duel.Duel duel;
        private readonly PlayerNo playerNo;
        private readonly AIPlayer aiPlayer;
        private List<IDuelAction> availableActions;
        private List<AIActionScorePair> actionScorePairs;
        // Extra score a task gives a candidate on top of its simulated score.
        private readonly Dictionary<IDuelAction, float> bonus = new Dictionary<IDuelAction, float>();

        public IDuelAction SelectedAction { get; private set; }

        public AIBrain(EvtaRel.Duel.Duel duel, PlayerNo playerNo, AIPlayer aiPlayer)
        {
            this.duel = duel;
            this.playerNo = playerNo;
            this.aiPlayer = aiPlayer;
            availableActions = new List<IDuelAction>();
            actionScorePairs = new List<AIActionScorePair>();
        }

        private void AddCandidate(IDuelAction action)
        {
            if (action.Validate(duel)) availableActions.Add(action);
        }

        private void AddBonus(IDuelAction action, float value)
        {
            bonus[action] = (bonus.TryGetValue(action, out var old) ? old : 0) + value;
        }

        /// <summary>
        /// Every valid recruit of a hand character into a slot, and every valid use of a hand event card (on each slot and
        /// without a target). Yields after each card so the work spreads over frames.
        /// </summary>
        IEnumerator BuildCardActionList()
        {
            var hand = duel.GetPlayer(playerNo).GetHand().GetCardList().ToList();
            foreach (var cardDesc in hand)
            {
                var cardType = duel.CardFactory.GetCardData(cardDesc).cardType;
                foreach (var slotEnum in EvtaRel.Duel.Battlefield.GetSlotEnumList())
                {
                    if (cardType.IsCharacterCard()) AddCandidate(new DuelActionRecruitCharacter(playerNo, cardDesc.CardId, slotEnum));
                    else if (cardType == CardType.EventCard) AddCandidate(new DuelActionUseActionCard(playerNo, cardDesc.CardId, slotEnum));
                }
                if (cardType == CardType.EventCard) AddCandidate(new DuelActionUseActionCard(playerNo, cardDesc.CardId, null));
                yield return null;
            }
        }

        /// <summary>
        /// Every valid move of one of the seat's characters, into a free slot or onto an enemy.
        /// </summary>
        IEnumerator BuildMoveMoveActionList()
        {
            foreach (var slot in duel.Battlefield.GetCharacterSlots(playerNo))
            {
                foreach (var slotEnum in EvtaRel.Duel.Battlefield.GetSlotEnumList())
                    if (slotEnum != slot.SlotEnum) AddCandidate(new DuelActionMoveCharacter(playerNo, slot.SlotEnum, slotEnum));
                yield return null;
            }
        }

        /// <summary>
        /// Offers the all-out attack when the seat has a matched line; with prepareOnly it only favours actions that make a
        /// line.
        /// </summary>
        IEnumerator BattleLineAttack(bool prepareOnly)
        {
            if (!prepareOnly) AddCandidate(new AllOutAttackAction(playerNo));
            foreach (var action in availableActions)
            {
                var simulated = EngineAI.SimulateActionForAI(duel, action);
                if (DuelCalculator.GetMatchedSlots(simulated, playerNo, true, true, true).Count > DuelCalculator.GetMatchedSlots(duel, playerNo, true, true, true).Count)
                    AddBonus(action, 500);
                yield return null;
            }
        }

        /// <summary>
        /// Picks at once a candidate that brings the opposing leader to 0 HP.
        /// </summary>
        IEnumerator FindLethalAction()
        {
            var candidates = availableActions.ToList();
            candidates.Add(new AllOutAttackAction(playerNo));
            foreach (var action in candidates.Where(a => a.Validate(duel)))
            {
                var simulated = EngineAI.SimulateActionForAI(duel, action);
                if (simulated.IsDuelEnd && simulated.Winner == playerNo)
                {
                    SelectedAction = action;
                    yield break;
                }
                yield return null;
            }
        }

        /// <summary>
        /// Favours actions that break the opponent's lines that are one slot short of a match; with lethalOnly only when
        /// the attack of those lines could finish the seat's leader.
        /// </summary>
        IEnumerator DefendDanger(bool lethalOnly)
        {
            var opponentNo = playerNo.GetOppositePlayerNo();
            var threat = EngineAI.CountMatchableLines(duel, opponentNo);
            if (threat == 0) yield break;
            if (lethalOnly)
            {
                var attack = duel.Battlefield.GetCharacterSlots(opponentNo).Sum(slot => slot.GetCharacter().GetAttack());
                if (attack < duel.GetPlayer(playerNo).HP) yield break;
            }
            foreach (var action in availableActions)
            {
                var simulated = EngineAI.SimulateActionForAI(duel, action);
                if (EngineAI.CountMatchableLines(simulated, opponentNo) < threat) AddBonus(action, lethalOnly ? 2000 : 300);
                yield return null;
            }
        }

        /// <summary>
        /// Favours candidates that take a cosmic cube (a recruit or move onto a cube slot) while the seat's resource is
        /// under the limit.
        /// </summary>
        IEnumerator TakeResource(int limit)
        {
            var player = duel.GetPlayer(playerNo);
            if (player.ResourceCount >= limit) yield break;
            foreach (var action in availableActions)
            {
                SlotEnum? target = action is DuelActionRecruitCharacter recruit ? recruit.slotEnum : action is DuelActionMoveCharacter move ? move.endSlotEnum : (SlotEnum?)null;
                if (target.HasValue && duel.Battlefield.GetSlot(target.Value).HasResource()) AddBonus(action, 200);
            }
            yield return null;
        }

        /// <summary>
        /// Scores every candidate: simulated score plus the bonuses of the earlier tasks.
        /// </summary>
        IEnumerator CalculateActionScore()
        {
            actionScorePairs.Clear();
            foreach (var action in availableActions)
            {
                var simulated = EngineAI.SimulateActionForAI(duel, action);
                var score = EngineAI.CalculateDuelScore(duel, simulated, playerNo, aiPlayer.AIScore);
                actionScorePairs.Add(new AIActionScorePair(action, score + (bonus.TryGetValue(action, out var extra) ? extra : 0)));
                yield return null;
            }
        }

        IEnumerator DoProcess(AITask task)
        {
            switch (task)
            {
                case AITask.ChangeUnusableCards:
                    var replace = AICalculator.CreateReplaceAction(duel, playerNo);
                    if (replace != null && replace.Validate(duel)) SelectedAction = replace;
                    break;
                case AITask.BuildCardActions:
                case AITask.BuildCardActionsForSpeciallMission:
                case AITask.CheckNoticeRecruit:
                    yield return BuildCardActionList();
                    break;
                case AITask.BuildMoveActions:
                    yield return BuildMoveMoveActionList();
                    break;
                case AITask.PrepareBattleLineAttack:
                    yield return BattleLineAttack(true);
                    break;
                case AITask.BattleLineAttack:
                    yield return BattleLineAttack(false);
                    break;
                case AITask.FindLethalAction:
                    yield return FindLethalAction();
                    break;
                case AITask.DefendLethalBattleLineAttack:
                    yield return DefendDanger(true);
                    break;
                case AITask.DefendBattleLineAttack:
                    yield return DefendDanger(false);
                    break;
                case AITask.TakeResource:
                    yield return TakeResource(int.MaxValue);
                    break;
                case AITask.TakeResourceIfNotFull:
                    yield return TakeResource(duel.GetPlayer(playerNo).MaxResourceCount);
                    break;
                case AITask.TakeResourceIfUnder3:
                    yield return TakeResource(3);
                    break;
                case AITask.FilterRecentAction:
                    var fresh = AICalculator.FilterRecentAction(availableActions, aiPlayer);
                    if (fresh.Count > 0) availableActions = fresh;
                    break;
                case AITask.ChooseBestAction:
                    yield return CalculateActionScore();
                    SelectedAction = EngineAI.SelectBestAction(actionScorePairs);
                    break;
                case AITask.TurnEnd:
                    SelectedAction = new DuelActionEndMainPhase(playerNo);
                    break;
            }
        }

        /// <summary>
        /// Runs the task list for this AI mode. Under the Heimdall campaign flag, a selected
        /// recruit is then wrapped as a notice-by-hand with value 3.
        /// </summary>
        public IEnumerator Think()
        {
            var processes = ZenviRen.Data.DB.AIDataRepository.GetAIBrainTasks(aiPlayer.AIMode);
            if (processes == null || processes.Count == 0) processes = DefaultTasks;

            yield return ThinkDifferent(processes);

            if (duel.HasFlag(DuelFlag.CampaignOnlyUsedHeimdallsClairvoyance))
            {
                var action = SelectedAction as DuelActionRecruitCharacter;

                if (action != null)
                    SelectedAction = new RecruitNoticeByHandScript(action.playerNo, 
                                                                   action.slotEnum,
                                                                   action.cardId,
                                                                   3, null);
            }
        }

        /// <summary>
        /// Runs the tasks in order until one of them has chosen the action.
        /// </summary>
        public IEnumerator ThinkDifferent(List<AITask> processes)
        {
            foreach (var process in processes)
            {
                if (SelectedAction != null)
                    break;

                yield return DoProcess(process);
            }

        }
    }
}
