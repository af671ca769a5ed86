/*
 * Suppresses execution-context flow on the current thread only when it is not already suppressed,
 * because a second SuppressFlow call on a suppressed thread throws.
 */
using System.Runtime.CompilerServices;
using System.Threading;

namespace Melvezo
{
    public class ExecutionContextEx
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SuppressFlow()
        {
            if(!ExecutionContext.IsFlowSuppressed())
            {
                ExecutionContext.SuppressFlow();
            }
        }
    }
}
