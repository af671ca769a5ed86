using System.Collections.Generic;
using System.Linq;
using EvtaRel.Data;
using EvtaRel.Duel.Action;

namespace EvtaRel.Duel.AI
{
    /// <summary>
    /// The engine side of the AI: plays a candidate action on a copy of the duel and scores the result with the seat's
    /// AIScore weights, so scripts (and the client's AIBrain) can pick the best candidate.
    /// </summary>
    public static class AICalculator
    {
        /// <summary>
        /// A copy of the duel after the action and every trigger it sets off; an invalid action leaves the copy as it was.
        /// </summary>
        public static Duel SimulateActionForAI(Duel duel, IDuelAction action)
        {
            var simulated = duel.Clone() as Duel;
            simulated.ExecuteAction(action);
            return simulated;
        }

        /// <summary>
        /// How much better the simulated duel is than the current one for the player (higher is better).
        /// </summary>
        public static float CalculateDuelScore(Duel current, Duel simulated, PlayerNo playerNo, AIScore aiScore)
        {
            return Evaluate(simulated, playerNo, aiScore) - Evaluate(current, playerNo, aiScore);
        }

        /// <summary>
        /// The state's worth for the player: each ScoreCase measure times its weight. A won duel outweighs everything.
        /// </summary>
        public static float Evaluate(Duel duel, PlayerNo playerNo, AIScore aiScore)
        {
            if (duel.IsDuelEnd)
                return duel.Winner == playerNo ? float.MaxValue / 4 : float.MinValue / 4;
            var table = (aiScore ?? new AIScore()).PointTable;
            int Weight(ScoreCase scoreCase) => table != null && table.TryGetValue(scoreCase, out var w) ? w : 0;
            var opponentNo = playerNo.GetOppositePlayerNo();
            var opponent = duel.GetPlayer(opponentNo);
            var me = duel.GetPlayer(playerNo);
            float score = Weight(ScoreCase.OpponentLeaderHp) * (1f - opponent.HP / (float)System.Math.Max(1, opponent.MaxHp));
            score += Weight(ScoreCase.MyResourceCount) * me.ResourceCount - Weight(ScoreCase.OpponentResourceCount) * opponent.ResourceCount;
            duel.Battlefield.ForEachCharacter((slot, character) =>
            {
                var mine = character.Controller == playerNo;
                score += (mine ? 1 : -1) * (Weight(mine ? ScoreCase.MyCharacterAttack : ScoreCase.OpponentCharacterAttack) * character.GetAttack()
                                            + Weight(mine ? ScoreCase.MyCharacterHp : ScoreCase.OpponentCharacterHp) * character.GetHp());
                foreach (var other in duel.Battlefield.GetSlots().Values)
                {
                    var neighbor = other.GetCharacter();
                    if (neighbor == null || !Slot.IsNeighborSlot(slot, other)) continue;
                    var friend = neighbor.Controller == character.Controller;
                    score += (mine ? 1 : -1) * Weight(mine ? (friend ? ScoreCase.MyNeighbor : ScoreCase.MyNeighborEnemy) : (friend ? ScoreCase.OpponentNeighbor : ScoreCase.OpponentNeighborEnemy));
                }
            });
            score += Weight(ScoreCase.MyMatchableCount) * CountMatchableLines(duel, playerNo) - Weight(ScoreCase.OpponentMatchableCount) * CountMatchableLines(duel, opponentNo);
            var eventCards = me.GetHand().GetCardList().Count(card => duel.CardFactory.GetCardData(card.Name).cardType == CardType.EventCard);
            score += Weight(ScoreCase.ActionCardRemains) * eventCards;
            return score;
        }

        /// <summary>
        /// Lines the player has matched, counted twice, plus lines one empty slot short of a match.
        /// </summary>
        public static int CountMatchableLines(Duel duel, PlayerNo playerNo)
        {
            var count = 0;
            var lines = duel.Battlefield.GetAllLines();
            for (var i = 0; i < lines.Count; i++)
            {
                var minimum = i >= Battlefield.Row && i < Battlefield.Row + Battlefield.Column ? DuelConstant.MinimumLaneMatchCount : DuelConstant.MinimumLineMatchCount;
                if (lines[i].Count < minimum) continue;
                var own = lines[i].Count(slot => slot.GetCharacter() != null && slot.GetCharacter().Controller == playerNo);
                var empty = lines[i].Count(slot => slot.GetCharacter() == null);
                if (own == lines[i].Count) count += 2;
                else if (own == lines[i].Count - 1 && empty == 1) count += 1;
            }
            return count;
        }

        /// <summary>
        /// The highest-scoring candidate; ties go to the earlier one. Null for no candidates.
        /// </summary>
        public static IDuelAction SelectBestAction(List<AIActionScorePair> actionScorePairs)
        {
            AIActionScorePair best = null;
            foreach (var pair in actionScorePairs)
                if (best == null || pair.Score > best.Score)
                    best = pair;
            return best?.Action;
        }

        /// <summary>
        /// Keeps the valid candidates that the seat did not just play (unless none is left), scores each and returns the best.
        /// </summary>
        public static IDuelAction CalculateAction(Duel duel, PlayerNo playerNo, AIPlayer aiPlayer, ref List<IDuelAction> actions)
        {
            actions = actions.Where(action => action.Validate(duel)).ToList();
            if (aiPlayer != null)
            {
                var fresh = actions.Where(action => !aiPlayer.AIActionRememberance.ContainsAction(action)).ToList();
                if (fresh.Count > 0) actions = fresh;
            }
            var pairs = actions.Select(action => new AIActionScorePair(action, CalculateDuelScore(duel, SimulateActionForAI(duel, action), playerNo, aiPlayer?.AIScore))).ToList();
            return SelectBestAction(pairs);
        }
    }
}
