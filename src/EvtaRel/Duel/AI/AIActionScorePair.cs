/*
 * Pairs a duel action with a float score; neither can change after construction.
 */
using EvtaRel.Duel.Action;

namespace EvtaRel.Duel.AI
{
    public class AIActionScorePair
    {
        public readonly IDuelAction Action;
        public readonly float Score;
        public AIActionScorePair(IDuelAction action, float score) { Action = action; Score = score; }
    }
}
