/*
 * Wave position; None at 0 is the default, followed by First and Last.
 */
using System;

namespace EvtaRel.Duel
{
    [Serializable]
    public enum WaveOrder
    {
        None,

        First,

        Last,
    }
}
