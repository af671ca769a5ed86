/*
 * Last used action kind: Recruit at 0, Move at 1, TurnSkip at 2.
 */
using System;

namespace EvtaRel.Duel
{
    [Serializable]
    public enum LastUsedActionType
    {
        Recruit,
        Move,
        TurnSkip
    }
}
