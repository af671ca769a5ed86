/*
 * A Trace.ITracer whose every method does nothing, so installing it through Trace.SetTracer
 * silences all Info, Warning, Error and Exception output. The formatted overloads never touch
 * their format or arguments, so a malformed format string raises nothing here. The class keeps no
 * state, so one instance can serve every caller.
 */
using System.Diagnostics;
using System.Runtime.CompilerServices;
using Debug = UnityEngine.Debug;

namespace Melvezo
{
    public class NullTracer : Melvezo.Trace.ITracer
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public NullTracer()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Info(string str)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Info(string format, params object[] args)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Warning(string str)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Warning(string format, params object[] args)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Error(string str)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Error(string format, params object[] args)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Exception(System.Exception e)
        {
        }

    }
}
