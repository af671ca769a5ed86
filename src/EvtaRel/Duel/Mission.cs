/*
 * Holds a mission's record text and required count, each exposed through a property with a public
 * getter and a setter private to the class.
 */
using System.Diagnostics;
using EvtaRel.Duel.Objective;
using Newtonsoft.Json;
using System.Runtime.CompilerServices;

namespace EvtaRel.Duel
{
    /// <summary>
    /// Record stays null and Required stays zero until something inside the class assigns them.
    /// </summary>
    public class Mission
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string record;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int required;

        public string Record
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return record; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            private set { record = value; }
        }

        public int Required
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return required; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            private set { required = value; }
        }
    }
}
