/*
 * An execution with no fields and no Execute override; its parameterless constructor is marked for
 * Json.NET.
 */
using EvtaRel.Duel.Execution;
using Newtonsoft.Json;
using System.Runtime.CompilerServices;

namespace EvtaRel.Duel.Execution
{
    public class NoFunction : ExecutionBase
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        [JsonConstructor]
        public NoFunction()
        {

        }
    }
}
