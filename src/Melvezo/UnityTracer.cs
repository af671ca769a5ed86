/*
 * Sends each ITracer call to the matching Unity Debug method: Info to Log, Warning to LogWarning,
 * Error to LogError and Exception to LogException. Trace installs this class as its default sink.
 * The format overloads pass the format and arguments to the LogFormat family, which formats them
 * as string.Format does. For example, "{0} of {1}" with 3 and 5 logs "3 of 5".
 */
using UnityEngine;

namespace Melvezo
{
    public class UnityTracer : Trace.ITracer
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public UnityTracer()
        {
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void Info(string str)
        {
            Debug.Log(str);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void Info(string format, params object[] args)
        {
            // A format that refers past the given arguments, such as {2} with two arguments,
            // throws FormatException from the formatting call.
            Debug.LogFormat(format, args);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void Warning(string str)
        {
            Debug.LogWarning(str);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void Warning(string format, params object[] args)
        {
            Debug.LogWarningFormat(format, args);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void Error(string str)
        {
            Debug.LogError(str);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void Error(string format, params object[] args)
        {
            Debug.LogErrorFormat(format, args);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void Exception(System.Exception e)
        {
            // LogException records the exception together with its own stack trace in the console
            // entry.
            Debug.LogException(e);
        }
    }

}
