/*
 * Turns each log entry or exception into a serializable message object and sends it through
 * GameSystem.Dispatch. Register creates an instance and adds it to GameSystem.Logger. The two
 * message objects are reused for every call, which relies on the logger delivering one call at a
 * time. Channel objects are turned into strings once and cached.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Diagnostics;
using Debug = UnityEngine.Debug;

namespace Melvezo
{
    public class MessageLogOutput : Logger.IOutput
    {
        /// <summary>
        /// Message shape for ordinary entries, with the channel already converted to a string.
        /// </summary>
        [Serializable]
        public class Log : MessageBase
        {
            public LogSource Source;
            public LogLevel Level;
            public DateTime Timestamp;
            public string Channel;
            public string Message;
            public string StackTrace;
        }

        [Serializable]
        public class Exception : MessageBase
        {
            public LogSource Source;
            public DateTime Timestamp;
            public string Channel;
            public string Message;
            public string StackTrace;
        }

        /// <summary>
        /// Caches each channel's ToString result, keyed by the channel object itself.
        /// </summary>
        Dictionary<object, string> channelToString = new Dictionary<object, string>();

        /// <summary>
        /// Overwritten in place for every entry instead of allocated fresh each time.
        /// </summary>
        Log logMsg = new Log();
        Exception exceptionMsg = new Exception();

        public static MessageLogOutput Register()
        {
            var output = new MessageLogOutput();
            GameSystem.Logger.AddOutput(output);
            return output;
        }

        /// <summary>
        /// Uses an explicit interface implementation because the nested class Log has the same name
        /// as the method.
        /// </summary>
        void Logger.IOutput.Log(LogSource source, LogLevel level, DateTime ts, object channel, string message, string stacktrace)
        {
            logMsg.Source = source;
            logMsg.Level = level;
            logMsg.Timestamp = ts;
            logMsg.Channel = ToChannelString(channel);
            logMsg.Message = message;
            // Entries without a supplied trace, which are the game's own calls, get the current
            // call stack with the logging frames trimmed off.
            logMsg.StackTrace = stacktrace ?? GetStackTrace();
            GameSystem.Dispatch(logMsg);
        }

        public void LogException(LogSource source, DateTime ts, object channel, System.Exception e)
        {
            exceptionMsg.Source = source;
            exceptionMsg.Timestamp = ts;
            exceptionMsg.Channel = ToChannelString(channel);
            exceptionMsg.Message = e.Message;
            exceptionMsg.StackTrace = e.StackTrace;
            GameSystem.Dispatch(exceptionMsg);
        }

        public void Cleanup()
        {

        }

        string ToChannelString(object channel)
        {
            var str = channelToString.GetOrDefault(channel);
            if (str != null)
                return str;

            // Runs once per distinct channel; later lookups hit the cache.
            str = channel.ToString();
            channelToString.Add(channel, str);
            return str;
        }

        string GetStackTrace()
        {
            var trace = new StackTrace().ToString();
            // The trace is cut after the first Unity Debug.Log frame, or failing that after the
            // first Melvezo.DebugSystem frame, so it starts at the caller.
            var removeIndex = trace.IndexOf("at UnityEngine.Debug.Log");
            if (removeIndex == -1)
                removeIndex = trace.IndexOf("at Melvezo.DebugSystem.");
            if (removeIndex != -1)
            {
                // Skips to the end of that frame's line. If that line is the last one, the full
                // trace is kept.
                removeIndex = trace.IndexOf('\n', removeIndex);
                if (removeIndex != -1 && removeIndex + 1 < trace.Length)
                    trace = trace.Substring(removeIndex + 1);
            }
            return trace;
        }
    }
}
