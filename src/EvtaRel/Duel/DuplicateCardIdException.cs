/*
 * Exception type that passes a caller-supplied message to the Exception base and adds nothing
 * else.
 */
using System;
using System.Runtime.CompilerServices;

namespace EvtaRel.Duel
{
    public class DuplicateCardIdException : Exception
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public DuplicateCardIdException(string msg) : base(msg)
        {
        }
    }
}
