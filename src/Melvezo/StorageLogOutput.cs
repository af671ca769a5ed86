/*
 * Keeps received log entries in memory in Entries, each with message, stack trace, level and
 * timestamp; Register builds an instance with the given capacity and adds it to the game logger.
 */
using System;
using System.Runtime.CompilerServices;

namespace Melvezo {
public partial class StorageLogOutput : Logger.IOutput
{
    public readonly int Capacity;
    public Lines<LogEntry> Entries;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static StorageLogOutput Register(int capacity = 200)
    {
        var s = new StorageLogOutput(capacity);
        GameSystem.Logger.AddOutput(s);
        return s;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Log(LogSource source, LogLevel level, DateTime ts, object channel, string message, string stacktrace)
    {
        LogEntry e;
        e.Log = message;
        e.Stacktrace = stacktrace;
        e.Level = level;
        e.Timestamp = ts;
        Entries.Append(e);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void LogException(LogSource source, DateTime ts, object channel, Exception e)
    {
        LogEntry entry;
        // Exceptions are stored with Message and StackTrace in separate fields at Critical level,
        // using the timestamp the logger passed in.
        entry.Log = e.Message;
        entry.Stacktrace = e.StackTrace;
        entry.Level = LogLevel.Critical;
        entry.Timestamp = ts;
        Entries.Append(entry);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Cleanup()
    {
        Entries.Clear();
    }

    public struct LogEntry
    {
        public string Log;
        public string Stacktrace;
        public LogLevel Level;
        public DateTime Timestamp;
    }
}
}
