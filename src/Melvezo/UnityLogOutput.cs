/*
 * Forwards logger entries to the Unity console, mapping levels to Debug.Log, LogWarning or
 * LogError and exceptions to Debug.LogException. Register creates an instance and adds it to the
 * game logger; Cleanup and BuildError do nothing.
 */
using System;
using System.Runtime.CompilerServices;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Melvezo
{
    public class UnityLogOutput : Logger.IOutput
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static UnityLogOutput Register()
        {
            var s = new UnityLogOutput();
            GameSystem.Logger.AddOutput(s);
            return s;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Log(LogSource source, LogLevel level, DateTime ts, object channel, string message,
            string stacktrace)
        {
            // Entries from InternalLog are dropped so the console does not echo the logger's own
            // messages, and entries that came from the Unity console are already on it.
            if (source == LogSource.InternalLog || source == LogSource.Unity)
            {
                return;
            }

            // Error and Critical both become Debug.LogError; any level not listed here is dropped,
            // and only the message is printed, not the stacktrace argument.
            switch (level)
            {
                case LogLevel.Error:
                    Debug.LogError(message);
                    break;
                case LogLevel.Critical:
                    Debug.LogError(message);
                    break;
                case LogLevel.Info:
                    Debug.Log(message);
                    break;
                case LogLevel.Warning:
                    Debug.LogWarning(message);
                    break;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void LogException(LogSource source, DateTime ts, object channel, Exception e)
        {
            // Same filter as Log, applied to exceptions too.
            if (source == LogSource.InternalLog || source == LogSource.Unity)
            {
                return;
            }

            // Debug.LogException prints the exception together with its own stack trace.
            Debug.LogException(e);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Cleanup()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void BuildError(string message, string path, int line, int column)
        {
        }
    }
}
