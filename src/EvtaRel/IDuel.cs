/*
 * Public contract of a running duel: it exposes turn side, phase, turn count, end state and
 * winner, and runs actions given either by name with a data string or as an IDuelAction. Each run
 * returns a list of DuelExecutionItem.
 */
using System.Collections.Generic;
using EvtaRel.Duel;
using EvtaRel.Duel.Action;

namespace EvtaRel
{
    public interface IDuel
    {
        PlayerNo TurnSide { get; }
        Phase Phase { get; }
        bool IsDuelEnd { get; }
        PlayerNo Winner { get; }
        int Turn { get; }

        List<DuelExecutionItem> ExecuteAction(string actionName, string actionData);
        IDuelAction CreateEndPhaseAction(bool byTimeout);
        IDuelAction CreateConcedeDuelAction(PlayerNo playerNo);
        List<DuelExecutionItem> ExecuteAction(IDuelAction action);

        bool AbleToGetLoseReward(PlayerNo playerNo);
        List<DuelExecutionItem> ForceLose(PlayerNo loserPlayerNo);
        int GetTimeoutCount(PlayerNo playerNo);
        /// <summary>
        /// Returns the duel as a string; IDuelGenerator's second Generate overload accepts a
        /// serialized duel string.
        /// </summary>
        string Serialize();
    }
}
