/*
 * Card use kinds with explicit values (0 and 1), so reordering them keeps their numbers.
 */
using System;

namespace EvtaRel.Duel
{
    [Serializable]
    public enum UseCardEnum
    {
        CharacterCard = 0,
        ActionCard = 1,
    }
}
