/*
 * Collects log entries from the game's own calls and, once Initialize has subscribed to Unity's
 * threaded log event, from Unity's log as well. It forwards each entry to every registered
 * IOutput. Every convenience overload formats its text and then calls one of two core Log methods.
 * Those methods filter by level and channel under a single lock, then call the outputs in
 * registration order. The lock guards the output list because Unity's threaded callback can arrive
 * on any thread. Cleanup tears the outputs down and unsubscribes, after which Initialize can
 * subscribe again.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;
using Debug = UnityEngine.Debug;
using LogType = UnityEngine.LogType;

namespace Melvezo
{
    public class Logger
    {
        /// <summary>
        /// Receives only entries that passed the logger's filters. The shown Logger calls these
        /// methods while holding its lock, so one logger delivers one call at a time.
        /// </summary>
        public interface IOutput
        {
            void Log(LogSource source, LogLevel level, DateTime ts, object channel, string message, string stacktrace);
            void LogException(LogSource source, DateTime ts, object channel, Exception e);
            void Cleanup();
        }

        public bool IsInitialized { get; private set; } = false;
        /// <summary>
        /// Minimum level for plain messages: an entry passes when its LogLevel enum value is at
        /// least this one. Exceptions ignore it.
        /// </summary>
        public LogLevel OutputLevel;

        // output
        public Dictionary<object, bool> ChannelToBlock = new Dictionary<object, bool>();
        /// <summary>
        /// Kept in registration order, and each forwarded entry goes to the outputs in that order.
        /// ChannelToBlock above maps a channel to a flag; when the lookup yields true, that channel
        /// is suppressed.
        /// </summary>
        List<IOutput> outputs = new List<IOutput>();
        object lockObj = new object();

        /// <summary>
        /// A repeated call returns early, so the callback is never subscribed twice, which would
        /// otherwise deliver every Unity message twice.
        /// </summary>
        public void Initialize()
        {
            if (IsInitialized)
                return;

            // application log callback
            Application.logMessageReceivedThreaded += UnityLogCallback;

            IsInitialized = true;
        }

        public void Cleanup()
        {
            if (!IsInitialized)
                return;

            // Done under the lock so a concurrent Log cannot walk the output list while it is
            // being cleaned up and cleared. Cleared outputs must be added again after a later
            // Initialize.
            lock (lockObj)
            {
                for (int i = 0; i < outputs.Count; ++i)
                    outputs[i].Cleanup();
                outputs.Clear();

                Application.logMessageReceivedThreaded -= UnityLogCallback;

                IsInitialized = false;
            }
        }

        #region Log

        /// <summary>
        /// Log
        /// </summary>
        public void Log(string log)
        {
            // Overloads without a channel pass Null.Value. ConfigureChannel also stores a null
            // channel under Null.Value, so blocking null blocks all of these calls.
            Log(LogSource.DebugSystem, LogLevel.Info, Null.Value, log);
        }

        public void Log(string log, object p1)
        {
            // string.Format runs before the level check, so filtered messages still pay for
            // formatting. A bad format string throws here; for example, Log("{0} of {1}", 3)
            // throws FormatException.
            Log(LogSource.DebugSystem, LogLevel.Info, Null.Value, string.Format(log, p1));
        }

        public void Log(string log, object p1, object p2)
        {
            Log(LogSource.DebugSystem, LogLevel.Info, Null.Value, string.Format(log, p1, p2));
        }

        public void Log(string log, params object[] p)
        {
            Log(LogSource.DebugSystem, LogLevel.Info, Null.Value, string.Format(log, p));
        }

        /// <summary>
        /// A call with two string arguments matches this overload and Log(string, object) equally
        /// well, so it does not compile without a cast.
        /// </summary>
        public void Log(object channel, string log)
        {
            Log(LogSource.DebugSystem, LogLevel.Info, channel, log);
        }

        public void Log(object channel, string log, object p1)
        {
            Log(LogSource.DebugSystem, LogLevel.Info, channel, string.Format(log, p1));
        }

        public void Log(object channel, string log, object p1, object p2)
        {
            Log(LogSource.DebugSystem, LogLevel.Info, channel, string.Format(log, p1, p2));
        }

        public void Log(object channel, string log, params object[] p)
        {
            Log(LogSource.DebugSystem, LogLevel.Info, channel, string.Format(log, p));
        }

        public void LogWarning(string log)
        {
            Log(LogSource.DebugSystem, LogLevel.Warning, Null.Value, log);
        }

        public void LogWarning(string log, object p1)
        {
            Log(LogSource.DebugSystem, LogLevel.Warning, Null.Value, string.Format(log, p1));
        }

        public void LogWarning(string log, object p1, object p2)
        {
            Log(LogSource.DebugSystem, LogLevel.Warning, Null.Value, string.Format(log, p1, p2));
        }

        public void LogWarning(string log, params object[] p)
        {
            Log(LogSource.DebugSystem, LogLevel.Warning, Null.Value, string.Format(log, p));
        }

        public void LogWarning(object channel, string log)
        {
            Log(LogSource.DebugSystem, LogLevel.Warning, channel, log);
        }

        public void LogWarning(object channel, string log, object p1)
        {
            Log(LogSource.DebugSystem, LogLevel.Warning, channel, string.Format(log, p1));
        }

        public void LogWarning(object channel, string log, object p1, object p2)
        {
            Log(LogSource.DebugSystem, LogLevel.Warning, channel, string.Format(log, p1, p2));
        }

        public void LogWarning(object channel, string log, params object[] p)
        {
            Log(LogSource.DebugSystem, LogLevel.Warning, channel, string.Format(log, p));
        }

        public void LogError(string log)
        {
            Log(LogSource.DebugSystem, LogLevel.Error, Null.Value, log);
        }

        public void LogError(string log, object p1)
        {
            Log(LogSource.DebugSystem, LogLevel.Error, Null.Value, string.Format(log, p1));
        }

        public void LogError(string log, object p1, object p2)
        {
            Log(LogSource.DebugSystem, LogLevel.Error, Null.Value, string.Format(log, p1, p2));
        }

        public void LogError(string log, params object[] p)
        {
            Log(LogSource.DebugSystem, LogLevel.Error, Null.Value, string.Format(log, p));
        }

        public void LogError(object channel, string log)
        {
            Log(LogSource.DebugSystem, LogLevel.Error, channel, log);
        }

        public void LogError(object channel, string log, object p1)
        {
            Log(LogSource.DebugSystem, LogLevel.Error, channel, string.Format(log, p1));
        }

        public void LogError(object channel, string log, object p1, object p2)
        {
            Log(LogSource.DebugSystem, LogLevel.Error, channel, string.Format(log, p1, p2));
        }

        public void LogError(object channel, string log, params object[] p)
        {
            Log(LogSource.DebugSystem, LogLevel.Error, channel, string.Format(log, p));
        }

        public void LogCritical(string log)
        {
            // Critical is also the fallback level that LevelToChar and UnityLogCallback use for
            // values they do not list.
            Log(LogSource.DebugSystem, LogLevel.Critical, Null.Value, log);
        }

        public void LogCritical(string log, object p1)
        {
            Log(LogSource.DebugSystem, LogLevel.Critical, Null.Value, string.Format(log, p1));
        }

        public void LogCritical(string log, object p1, object p2)
        {
            Log(LogSource.DebugSystem, LogLevel.Critical, Null.Value, string.Format(log, p1, p2));
        }

        public void LogCritical(string log, params object[] p)
        {
            Log(LogSource.DebugSystem, LogLevel.Critical, Null.Value, string.Format(log, p));
        }

        public void LogCritical(object channel, string log)
        {
            Log(LogSource.DebugSystem, LogLevel.Critical, channel, log);
        }

        public void LogCritical(object channel, string log, object p1)
        {
            Log(LogSource.DebugSystem, LogLevel.Critical, channel, string.Format(log, p1));
        }

        public void LogCritical(object channel, string log, object p1, object p2)
        {
            Log(LogSource.DebugSystem, LogLevel.Critical, channel, string.Format(log, p1, p2));
        }

        public void LogCritical(object channel, string log, params object[] p)
        {
            Log(LogSource.DebugSystem, LogLevel.Critical, channel, string.Format(log, p));
        }

        public void LogException(Exception e)
        {
            // Exceptions take the separate core path, which checks channel blocking but not
            // OutputLevel.
            Log(LogSource.DebugSystem, Null.Value, e);
        }

        public void LogException(object channel, Exception e)
        {
            Log(LogSource.DebugSystem, channel, e);
        }

        /// <summary>
        /// Game calls leave stacktrace null; only UnityLogCallback supplies one.
        /// </summary>
        public void Log(LogSource source, LogLevel level, object channel, string log, string stacktrace = null)
        {
            lock (lockObj)
            {
                // Read once per entry so every output records the same time for it.
                var ts = DateTime.Now;
                // Both tests must pass: the level must reach OutputLevel, and the channel must not
                // be flagged as blocked.
                if (level >= OutputLevel && !ChannelToBlock.GetOrDefault(channel))
                {
                    for (int i = 0; i < outputs.Count; ++i)
                        outputs[i].Log(source, level, ts, channel, log, stacktrace);
                }
            }
        }

        public void Log(LogSource source, object channel, Exception e)
        {
            lock (lockObj)
            {
                var ts = DateTime.Now;
                // A blocked channel drops the exception for all outputs. With no level to compare,
                // this is the only filter.
                if (ChannelToBlock.GetOrDefault(channel))
                    return;

                for (int i = 0; i < outputs.Count; ++i)
                    outputs[i].LogException(source, ts, channel, e);
            }
        }

        #endregion

        public void AddOutput(IOutput output)
        {
            lock (lockObj)
            {
                // Duplicates are not checked, so an output added twice receives every entry twice.
                outputs.Add(output);
            }
        }

        public bool RemoveOutput(IOutput output)
        {
            lock (lockObj)
            {
                // Removes only the first matching entry and does not call that output's Cleanup.
                return outputs.Remove(output);
            }
        }

        public T FindOutput<T>() where T : class
        {
            lock (lockObj)
            {
                for (int i = 0; i < outputs.Count; ++i)
                {
                    // Returns the first output in registration order that is a T, or null if none
                    // is.
                    if (outputs[i] is T result)
                    {
                        return result;
                    }
                }

                return default;
            }
        }

        public void ConfigureChannel(object channel, bool block)
        {
            lock (lockObj)
            {
                // A null channel is stored under Null.Value, the same key the channel-less
                // overloads log with.
                ChannelToBlock.AddOrUpdate(channel ?? Null.Value, block);
            }
        }


        /// <summary>
        /// Logs that a file could not be loaded and returns the exception for the caller to throw.
        /// </summary>
        public static Exception LogFileFailed(string path, string reason)
        {
            // For example, path "a.txt" and reason "locked" give "File failed: a.txt (locked)".
            var message = "File failed: " + path + " (" + reason + ")";
            // When the logger is initialized, this call also reaches its outputs through
            // UnityLogCallback, as an Error from LogSource.Unity.
            Debug.LogError(message);
            return new System.IO.IOException(message);
        }

        /// <summary>
        /// Throws for a file that must exist; the object return lets a routine write
        /// "yield return Logger.ThrowFileNotFound(path)".
        /// </summary>
        public static object ThrowFileNotFound(string path)
        {
            Debug.LogError("File not found: " + path);
            // Always throws, so the declared object return is never produced.
            throw new System.IO.FileNotFoundException("File not found: " + path, path);
        }

        /// <summary>
        /// Throws for a failure the game can't go on from (see ThrowFileNotFound).
        /// </summary>
        public static object ThrowFatalFailed(string what)
        {
            Debug.LogError("Fatal failure: " + what);
            throw new InvalidOperationException("Fatal failure: " + what);
        }

        public static char LevelToChar(LogLevel level)
        {
            // One letter per level: Info is 'L', Warning 'W', Error 'E'. Critical and any other
            // value give 'C'.
            switch (level)
            {
                case LogLevel.Info:
                    return 'L';
                case LogLevel.Warning:
                    return 'W';
                case LogLevel.Error:
                    return 'E';
                case LogLevel.Critical:
                default:
                    return 'C';
            }
        }

        /// <summary>
        /// Maps Unity's LogType onto LogLevel and passes Unity's own stack trace through, so
        /// MessageLogOutput does not build one for these entries.
        /// </summary>
        void UnityLogCallback(string condition, string stacktrace, LogType type)
        {
            switch (type)
            {
                case LogType.Log:
                    Log(LogSource.Unity, LogLevel.Info, Null.Value, condition, stacktrace);
                    break;
                case LogType.Error:
                // Asserts are reported at Error level, the same as errors.
                case LogType.Assert:
                    Log(LogSource.Unity, LogLevel.Error, Null.Value, condition, stacktrace);
                    break;
                case LogType.Warning:
                    Log(LogSource.Unity, LogLevel.Warning, Null.Value, condition, stacktrace);
                    break;
                case LogType.Exception:
                // Exceptions and any type not listed are treated as Critical.
                default:
                    Log(LogSource.Unity, LogLevel.Critical, Null.Value, condition, stacktrace);
                    break;
            }
        }
    }
}
