/*
 * Sends log entries to a web endpoint as HTTP GET query strings. Log and LogException only enqueue
 * an entry and start the ProcessChore coroutine the first time; the coroutine waits for entries,
 * packs up to LOG_PACK_MAX of them into one URL built from Url and Id, sends it and waits for the
 * request before building the next.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Text;
using BestHTTP;
using UnityEngine;

namespace Melvezo {
public partial class SheetLogOutput : Logger.IOutput
{
    public const int LOG_PACK_MAX = 10;
    public string Url;
    public string Id;
    public int UrlEncodedThreshold;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static SheetLogOutput Register(string url, string id = null)
    {
        var s = new SheetLogOutput(url, id);
        GameSystem.Logger.AddOutput(s);
        return s;
    }

    private StringBuilder sb = new StringBuilder();
    private Queue<LogEntry> logs = new Queue<LogEntry>();
    private Chore processChore;

    [MethodImpl(MethodImplOptions.NoInlining)]
    void Logger.IOutput.Log(LogSource source, LogLevel level, DateTime ts, object channel, string message, string stacktrace)
    {
        LogEntry entry;
        entry.Level = level;
        // Error and higher levels carry the stack trace after a CRLF, so both end up escaped into
        // the same parameter.
        entry.Log = (level >= LogLevel.Error)
            ? $"{message}\r\n{stacktrace}"
            : message;
        logs.Enqueue(entry);
        if (processChore == null) {
            processChore = Chore.Execute(ProcessChore);
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void LogException(LogSource source, DateTime ts, object channel, Exception e)
    {
        LogEntry entry;
        entry.Level = LogLevel.Critical;
        entry.Log = e.ToString();
        logs.Enqueue(entry);
        if (processChore == null) {
            processChore = Chore.Execute(ProcessChore);
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Cleanup()
    {
        processChore.SafeCancel();
        logs.Clear();
    }
    
    [MethodImpl(MethodImplOptions.NoInlining)]
    IEnumerator ProcessChore()
    {
        while (true)
        {
            while (logs.Count <= 0) {
                yield return null;
            }

            sb.Length = 0;
            sb.Append(Url);
            sb.Append("?id=");
            sb.Append(Id);
            // Entries become numbered pairs such as l0=Error&m0=text&l1=..., with the level
            // written as its enum name and the text percent-escaped.
            var packsToProcess = Mathf.Min(logs.Count, LOG_PACK_MAX);
            for (int i = 0; i < packsToProcess; ++i)
            {
                var entry = logs.Dequeue();
                sb.Append("&l");
                sb.Append(i);
                sb.Append('=');
                sb.Append(entry.Level);
                sb.Append("&m");
                sb.Append(i);
                sb.Append('=');
                sb.Append(Uri.EscapeDataString(entry.Log));
                // The check follows the append, so the entry that crosses UrlEncodedThreshold is
                // still sent; the remaining entries stay queued for the next round.
                if (sb.Length > UrlEncodedThreshold) {
                    break;
                }
            }

            var url = sb.ToString();

            var request = new HTTPRequest(new Uri(url));
            yield return WaitFor.Http(request);
        }
    }

    struct LogEntry
    {
        public LogLevel Level;
        public string Log;
    }
}
}
